/*
 * Classifies the host IDE once, at construction, from the automation object's Name and Version
 * strings, and keeps the result. The two query methods answer from that stored value, so the
 * classification never changes for the life of the object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using EnvDTE80;
using EnvDTE;

namespace AddinsCommon
{
    class VsVersion
    {
        DTE2 dte;
        Version version;

        enum Version {VS2008, VS2010, VS11, VS14, SSMS, SSMS2012, SSMS2016};


        public VsVersion(DTE2 dte_)
        {
            dte = dte_;
            version = DetectVersion();
        }



        public bool IsWpfShell()
        {
            return version == Version.VS2010 || version == Version.VS11 || version == Version.VS14 || version == Version.SSMS2012 || version == Version.SSMS2016;
        }

        public bool IsExtension()
        {
            return version == Version.VS14 || version == Version.SSMS2016;
        }

        /// <summary>
        /// Management Studio is checked first by its exact name, and the two characters at index 6
        /// of its version string pick the variant. Any other host is matched on its exact version
        /// string, and an unmatched one falls back to VS2008.
        /// </summary>
        private Version DetectVersion()
        {
            if (dte.Name.Equals("Microsoft SQL Server Management Studio"))
            {
                string versionSubstr = dte.Version.Substring(6, 2);
                if (versionSubstr.Equals("13")) return Version.SSMS2016;
                if (versionSubstr.Equals("11") || versionSubstr.Equals("12")) return Version.SSMS2012;
                return Version.SSMS;
            }
            if (dte.Version.Equals("10.0")) return Version.VS2010;
            if (dte.Version.Equals("11.0") || dte.Version.Equals("12.0")) return Version.VS11;
            if (dte.Version.Equals("14.0") || dte.Version.Equals("15.0")) return Version.VS14;
            return Version.VS2008;
        }
    }
}
