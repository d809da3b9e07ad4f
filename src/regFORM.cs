using System;
using System.IO;
using Microsoft.Win32;

namespace ActiveReports_Designer
{
    /// <summary>
    /// Keeps the recent files, the recovery state, the reports directory and the last path of the
    /// current user in the registry
    /// </summary>
    public class regFORM
    {
        const String m_key = "Software\\ActiveReports_Designer";

        public class RecoveryData
        {
            public int status;
            public String rpxName = "";
            public String tmpName = "";
        }

        public class RegistryData
        {
            // Slot 0 is not used: slots 1 to 5 hold the recent files, slot 1 the newest.
            public String[] rf = { "", "", "", "", "", "" };
            public RecoveryData rd = new RecoveryData();
        }

        public RegistryData m_data = new RegistryData();

        public regFORM()
        {
            read_data();
        }

        /// <summary>
        /// Reads the recent files and the recovery state
        /// </summary>
        public void read_data()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
            {
                for (int i = 1; i <= 5; i++)
                    m_data.rf[i] = (String)key.GetValue("RF" + i.ToString(), "");
                m_data.rd.status = (int)key.GetValue("status", 0);
                m_data.rd.rpxName = (String)key.GetValue("rpxName", "");
                m_data.rd.tmpName = (String)key.GetValue("tmpName", "");
            }
        }

        /// <summary>
        /// Writes the recent files and the recovery state
        /// </summary>
        public void write_data()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
            {
                for (int i = 1; i <= 5; i++)
                    key.SetValue("RF" + i.ToString(), m_data.rf[i]);
                key.SetValue("status", m_data.rd.status);
                key.SetValue("rpxName", m_data.rd.rpxName);
                key.SetValue("tmpName", m_data.rd.tmpName);
            }
        }

        /// <summary>
        /// Gets the stored reports directory, else Reports in the user's documents folder, and
        /// creates it when missing
        /// </summary>
        /// <returns></returns>
        public String GetReportsDirectory()
        {
            String documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
                return Directory.CreateDirectory((String)key.GetValue("ReportsDirectory", Path.Combine(documents, "Reports"))).FullName;
        }

        public String GetLastPath()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
                return (String)key.GetValue("LastPath", "");
        }

        /// <summary>
        /// Stores the last path; false when the registry refuses it
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetLastPath(String value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(m_key))
                    key.SetValue("LastPath", value);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
