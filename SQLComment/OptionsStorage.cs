/*
 * Reads and writes Options as XML in the file SQLComment.tss, inside the settings directory given
 * at construction.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace TabsStudioSQLComment
{
    class OptionsStorage
    {
        String addinSettingsDirectory;

        public OptionsStorage(String addinSettingsDirectory_)
        {
            addinSettingsDirectory = addinSettingsDirectory_;
        }

        /// <summary>
        /// Any exception, such as a missing or unreadable file, is swallowed and default Options
        /// are returned, so a first run needs no file.
        /// </summary>
        public Options Load()
        {
            try
            {
                using (FileStream stream = new FileStream(GetStoragePath(), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Options));
                    return serializer.Deserialize(stream) as Options;
                }
            }
            catch (System.Exception)
            {
            }
            return new Options();
        }

        /// <summary>
        /// FileMode.Create replaces an existing file. Errors are swallowed, so a failed save gives
        /// no notice and the in-memory options still apply.
        /// </summary>
        public void Save(Options options)
        {
            try
            {
                using (FileStream stream = new FileStream(GetStoragePath(), FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Options));
                    serializer.Serialize(stream, options);
                }
            }
            catch (System.Exception)
            {
            }
        }



        private string GetStoragePath()
        {
            return Path.Combine(addinSettingsDirectory, "SQLComment.tss");
        }
    }
}
