/*
 * Classifies the hosting IDE once, at construction, into a private enum and answers two yes/no
 * questions from that cached value. DetectVersion first checks the host name for SQL Server
 * Management Studio and reads a two-character slice of its version string. Otherwise it compares
 * exact Visual Studio version strings. A string matched by no test falls back to the first enum
 * value of its branch.
 */
using EnvDTE;
using EnvDTE80;
using System;

namespace AddinsCommon
{
    class VsVersion
    {
        enum Version
        {
            VS2008,
            VS2010,
            VS11,
            VS14,
            SSMS,
            SSMS2012,
            SSMS2016,
        }

        DTE2 dte;
        Version version;

        public VsVersion(DTE2 dte_)
        {
            dte = dte_;
            // The version is detected once and cached, so IsWpfShell and IsExtension are plain
            // comparisons.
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

        private Version DetectVersion()
        {
            if (dte.Name.Equals("Microsoft SQL Server Management Studio"))
            {
                // Takes the characters at offsets 6 and 7, so the version string must have at
                // least 8 characters or Substring throws out of the constructor.
                string shortenedVersion = dte.Version.Substring(6, 2);

                // SQL Server Management Studio 2016 (13)
                if (shortenedVersion.Equals("13") == true)
                    return Version.SSMS2016;

                // SQL Server Management Studio 2012 (11) or
                // SQL Server Management Studio 2014 (12)
                if (shortenedVersion.Equals("11") == true || shortenedVersion.Equals("12") == true)
                    return Version.SSMS2012;

                return Version.SSMS;
            }

            // In case of visual studio the version value
            // is a minor version, i.e. 10.0
            if (dte.Version.Equals("10.0") == true)
                return Version.VS2010;

            // Visual Studio 2012 is 11.0, Visual Studio 2013 is 12.0
            if (dte.Version.Equals("11.0") == true || dte.Version.Equals("12.0") == true)
                return Version.VS11;

            // Visual Studio 2015 is 14.0, Visual Studio 2017 is 15.0
            if (dte.Version.Equals("14.0") == true || dte.Version.Equals("15.0") == true)
                return Version.VS14;

            // Any version string not matched above, such as "16.0", ends here as VS2008, so
            // IsWpfShell and IsExtension both return false for it.
            return Version.VS2008;
        }
    }
}
