/*
 * Persists the add-in's single option as XML. Load tries the settings file in the add-in settings
 * directory first, then a legacy file next to the add-in assembly, and copies a legacy hit to the
 * new location. If both attempts fail, Load returns defaults. Save overwrites the new file, and
 * both methods swallow every exception raised inside them.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace TabsStudioTroubleshooter
{
    public class Options
    {
        /// <summary>
        /// This is a public field so that XmlSerializer writes and reads it. Its default of false
        /// makes Troubleshooter listen only to warning, error and critical WPF traces.
        /// </summary>
        public bool traceAllWPFLevels;
    }

    class OptionsStorage
    {
        string addinSettingsDirectory;

        public OptionsStorage(string addinSettingsDirectory_)
        {
            addinSettingsDirectory = addinSettingsDirectory_;
        }

        public Options Load()
        {
            try
            {
                using (var f = new FileStream(GetStoragePath(), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serializer = new XmlSerializer(typeof(Options));
                    return serializer.Deserialize(f) as Options;
                }
            }
            catch (Exception)
            {
            }


            // Legacy: Options got saved in previous version in a "storage" name in
            // the directory of the assembly
            try
            {
                using (var f = new FileStream(GetOldStoragePath(), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var serializer = new XmlSerializer(typeof(Options));
                    var result = serializer.Deserialize(f) as Options;
                    // Writes the legacy options to the new path, so the next Load finds them at
                    // the first step.
                    Save(result);
                    return result;
                }
            }
            catch (Exception)
            {
            }

            return new Options();
        }

        string GetOldStoragePath()
        {
            // For an assembly at "X.dll" this gives "X.tss" in the same folder.
            return Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "tss");
        }
        string GetStoragePath()
        {
            return Path.Combine(addinSettingsDirectory, "Troubleshooter.tss");
        }

        public void Save(Options options)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the saved XML fully replaces the
                // old content.
                using (var f = new FileStream(GetStoragePath(), FileMode.Create))
                {
                    var serializer = new XmlSerializer(typeof(Options));
                    serializer.Serialize(f, options);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
