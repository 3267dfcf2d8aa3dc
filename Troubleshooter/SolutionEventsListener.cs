/*
 * Implements the solution events sink that Troubleshooter registers with AdviseSolutionEvents,
 * logging solution and project open, close, load and unload notifications under the
 * "SolutionEvents" tag. Project notifications add the project's code-model language and kind,
 * translated through two lookup tables filled in the constructor; values missing from a table are
 * logged raw. Every callback returns S_OK and never writes pfCancel, so the listener never vetoes
 * a close or unload.
 */
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;

namespace TabsStudioTroubleshooter
{
    class SolutionEventsListener : IVsSolutionEvents
    {
        BackgroundLogger logger;

        Dictionary<string, string> codeModelLanguages;
        Dictionary<string, string> projectKinds;

        //--------------------------------------------------------

        public SolutionEventsListener(BackgroundLogger logger_)
        {
            logger = logger_;

            // The tables must exist before any callback runs, because GetProjectInfo looks values
            // up in them.
            InitExplanations();
        }

        //--------------------------------------------------------

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            Log("AfterCloseSolution");
            return VSConstants.S_OK;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            // The real hierarchy is described here, not the stub.
            Log("AfterLoadProject " + GetProjectInfo(pRealHierarchy));
            return VSConstants.S_OK;
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            Log("AfterOpenProject Added=" + fAdded + " " + GetProjectInfo(pHierarchy));
            return VSConstants.S_OK;
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            Log("AfterOpenSolution NewSolution=" + fNewSolution);
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            Log("BeforeCloseProject Removed=" + fRemoved + " " + GetProjectInfo(pHierarchy));
            return VSConstants.S_OK;
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            Log("BeforeCloseSolution");
            return VSConstants.S_OK;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            Log("BeforeUnloadProject " + GetProjectInfo(pRealHierarchy));
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            Log("QueryCloseProject Removing=" + fRemoving + " " + GetProjectInfo(pHierarchy));
            return VSConstants.S_OK;
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            Log("QueryCloseSolution");
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            Log("QueryUnloadProject " + GetProjectInfo(pRealHierarchy));
            return VSConstants.S_OK;
        }

        //--------------------------------------------------------

        private void Log(string message)
        {
            logger.WriteLine(message, "SolutionEvents");
        }

        private string GetProjectInfo(IVsHierarchy pHierarchy)
        {
            if (pHierarchy == null)
                return "null";

            string result = "";

            try
            {
                object o;
                // Asks the root item of the hierarchy for its automation object. The returned
                // HRESULT is ignored, so a failure shows up only as a null or wrong-typed o.
                pHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out o);
                // A non-Project object makes this cast throw, which the outer catch logs. A null o
                // passes the cast and then fails inside each inner try, so each part logs its own
                // exception message.
                Project project = (Project)o;

                result += "CodeModel.Language=";
                try
                {
                    // Each property has its own try, so a project without a code model still
                    // reports its kind.
                    result += ExplainCodeModelLanguage(project.CodeModel.Language);
                }
                catch (Exception ex)
                {
                    result += ex.Message;
                }

                result += " Kind=";
                try
                {
                    result += ExplainProjectKind(project.Kind);
                }
                catch (Exception ex)
                {
                    result += ex.Message;
                }
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            return result;
        }

        private void InitExplanations()
        {
            codeModelLanguages = new Dictionary<string,string>();
            projectKinds = new Dictionary<string,string>();

            // Keys are compared with the default case-sensitive string comparer, so a GUID string
            // reported in other letter case or without braces is logged raw rather than explained.
            codeModelLanguages.Add("{B5E9BD32-6D3E-4B5D-925E-8A43B79820B4}", "C++");
            projectKinds.Add("{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}", "C++ Win32 Console App");
            codeModelLanguages.Add("{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}", "C#");
            projectKinds.Add("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "C# Project");
            codeModelLanguages.Add("{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}", "VB");
            projectKinds.Add("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", "VB WindowsFormsApplication");
        }

        /// <summary>
        /// Returns the table's name for a known GUID string and otherwise the input unchanged. A
        /// null lang makes TryGetValue throw, and the caller's try turns that into the exception
        /// message.
        /// </summary>
        private string ExplainCodeModelLanguage(string lang)
        {
            string result = lang;

            string explanation;
            if (codeModelLanguages.TryGetValue(lang, out explanation))
                result = explanation;

            return result;
        }

        private string ExplainProjectKind(string projectKind)
        {
            string result = projectKind;

            string explanation;
            if (projectKinds.TryGetValue(projectKind, out explanation))
                result = explanation;

            return result;
        }
    }
}
