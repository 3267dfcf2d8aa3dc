/*
 * Logs document opening, opened, closing and saved events from DTE into the shared
 * BackgroundLogger under the "DocumentEvents" tag. Paths are reduced to their extension before
 * they are logged. Each document property is read in its own try, so a property that fails is
 * logged as its exception message while the others still appear. The constructor subscribes four
 * handlers and Stop removes the same four from the stored DocumentEvents object.
 */
using EnvDTE;
using EnvDTE80;
using System;

namespace TabsStudioTroubleshooter
{
    class DocumentEventsListener
    {
        DTE2 dte;
        BackgroundLogger logger;

        Events events;
        DocumentEvents documentEvents;

        //------------------------------------------------------

        public DocumentEventsListener(DTE2 dte_, BackgroundLogger logger_)
        {
            dte = dte_;
            logger = logger_;

            events = dte.Events;
            documentEvents = events.get_DocumentEvents(null);
            documentEvents.DocumentOpening += OnDocumentOpening;
            documentEvents.DocumentOpened += OnDocumentOpened;
            documentEvents.DocumentClosing += OnDocumentClosing;
            documentEvents.DocumentSaved += OnDocumentSaved;
        }

        public void Stop()
        {
            documentEvents.DocumentOpening -= OnDocumentOpening;
            documentEvents.DocumentOpened -= OnDocumentOpened;
            documentEvents.DocumentClosing -= OnDocumentClosing;
            documentEvents.DocumentSaved -= OnDocumentSaved;
        }

        //------------------------------------------------------

        void OnDocumentOpening(string documentPath, bool readOnly)
        {
            // Opening supplies only a path, so the entry shows its extension; for "a.cs" opened
            // writable the entry is "DocumentOpening .cs ReadOnly=False".
            Log("DocumentOpening " + GetExtension(documentPath) + " ReadOnly=" + readOnly);
        }

        void OnDocumentOpened(Document d)
        {
            Log("DocumentOpened " + GetDocumentInfo(d));
        }

        void OnDocumentClosing(Document d)
        {
            Log("DocumentClosing " + GetDocumentInfo(d));
        }

        void OnDocumentSaved(Document d)
        {
            Log("DocumentSaved " + GetDocumentInfo(d));
        }

        //------------------------------------------------------

        void Log(string message)
        {
            logger.WriteLine(message, "DocumentEvents");
        }

        /// <summary>
        /// Returns Path.GetExtension's result with its dot, such as ".cs" for "a.cs". A null path,
        /// a path without an extension (GetExtension gives "") and a path that GetExtension rejects
        /// by throwing all yield "NoExtension".
        /// </summary>
        private string GetExtension(string path)
        {
            if (path != null)
            {
                try
                {
                    string ext = System.IO.Path.GetExtension(path);
                    if (ext != null && ext.Length > 0)
                        return ext;
                }
                catch (Exception )
                {
                }
            }

            return "NoExtension";
        }

        /// <summary>
        /// Builds "FullNameExtension=… Language=… Type=…". Each segment has its own try, so a COM
        /// property that throws replaces only its own value with the exception message.
        /// </summary>
        private string GetDocumentInfo(Document d)
        {
            if (d == null)
                return "null";

            string result = "";

            result += "FullNameExtension=";
            try
            {
                result += GetExtension(d.FullName);
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Language=";
            try
            {
                result += d.Language;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            result += " Type=";
            try
            {
                result += d.Type;
            }
            catch (Exception ex)
            {
                result += ex.Message;
            }

            return result;
        }
    }
}
