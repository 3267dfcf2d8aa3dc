/*
 * Holds the package and command-set GUIDs as strings for attribute use, plus the command set
 * parsed as a Guid.
 */
using System;

namespace MideDex.TabsStudio2010Helper
{
  static class GuidList
  {
    public const string guidTabsStudio2010HelperPkgString = "f9f0c872-a56b-4732-bf03-8cb32dd14f20";
    public const string guidTabsStudio2010HelperCmdSetString = "7369bd9c-5704-4a64-9957-5429728a4ec0";

    public static readonly Guid guidTabsStudio2010HelperCmdSet = new Guid(guidTabsStudio2010HelperCmdSetString);
  };
}
