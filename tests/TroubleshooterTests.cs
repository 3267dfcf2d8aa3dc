/*
 * Runs the troubleshooter's logger and listeners against Moq mocks of IDE event sources and checks
 * the tagged lines appended to the shared log file. Listener tests raise an event, stop the
 * listener and raise the event again, so exactly one line proves both the logging and the
 * unsubscribing. The last test checks that options load back and move from an old settings file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Moq;
using TabsStudioExt;
using TabsStudioTroubleshooter;
using Xunit;

// All in one class: the tests share the troubleshooter's log file and so run one after another
public class TroubleshooterTests
{
    /// <summary>
    /// The same temp path the Logger appends to.
    /// </summary>
    static readonly string LogPath = Path.Combine(Path.GetTempPath(), "TabsStudioTroubleshooter.log");

    // The lines that the action logs, each without its time
    static List<string> Logged(Action<BackgroundLogger> action)
    {
        // The byte length before the action; seeking there skips lines left by earlier tests or
        // runs, and a missing file counts as zero.
        long start = File.Exists(LogPath) ? new FileInfo(LogPath).Length : 0;
        var logger = new BackgroundLogger();
        action(logger);
        logger.Stop();
        using (var reader = new StreamReader(LogPath))
        {
            reader.BaseStream.Seek(start, SeekOrigin.Begin);
            // Each line starts with the 23-character "yyyy-MM-dd HH:mm:ss.fff" stamp and a space,
            // so Substring(24) leaves "[tags] message"; RemoveEmptyEntries drops the empty piece
            // after the last line break.
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Substring(24)).ToList();
        }
    }

    static Mock<DTE2> Dte(Mock<Events> events)
    {
        var dte = new Mock<DTE2>();
        dte.Setup(d => d.Events).Returns(events.Object);
        return dte;
    }

    [Fact]
    public void LinesAreWrittenInOrderWithTheirTags()
    {
        var lines = Logged(logger =>
        {
            // Every line has its own tag, so the comparison catches reordered lines and tags
            // paired with the wrong message.
            for (int i = 0; i < 100; ++i)
                logger.WriteLine("line " + i, "Test, " + i);
        });

        Assert.Equal(Enumerable.Range(0, 100).Select(i => "[Test, " + i + "] line " + i), lines);
    }

    [Fact]
    public void WindowEventsAreLoggedUntilStop()
    {
        var events = new Mock<Events>();
        var windowEvents = new Mock<WindowEvents>();
        // The mock answers only a request with a null filter.
        events.Setup(e => e.get_WindowEvents(null)).Returns(windowEvents.Object);
        var window = new Mock<EnvDTE.Window>();
        window.Setup(w => w.Kind).Returns("Document");
        window.Setup(w => w.Type).Returns(vsWindowType.vsWindowTypeDocument);
        // The expected line shows this constant by its name, and a present Document as Doc.
        window.Setup(w => w.ObjectKind).Returns(EnvDTE.Constants.vsWindowKindSolutionExplorer);
        window.Setup(w => w.Document).Returns(new Mock<Document>().Object);

        var lines = Logged(logger =>
        {
            var listener = new WindowEventsListener(Dte(events).Object, logger);
            windowEvents.Raise(w => w.WindowCreated += null, window.Object);
            listener.Stop();
            windowEvents.Raise(w => w.WindowCreated += null, window.Object);
        });

        // The filtered Single allows other lines but requires exactly one WindowCreated line.
        Assert.Equal("[WindowEvents] WindowCreated Kind=Document Type=vsWindowTypeDocument ObjectKind=vsWindowKindSolutionExplorer Document=Doc",
            Assert.Single(lines, l => l.Contains("WindowCreated")));
    }

    [Fact]
    public void DocumentEventsAreLoggedUntilStop()
    {
        var events = new Mock<Events>();
        var documentEvents = new Mock<DocumentEvents>();
        events.Setup(e => e.get_DocumentEvents(null)).Returns(documentEvents.Object);
        var document = new Mock<Document>();
        document.Setup(d => d.FullName).Returns("/src/Program.cs");
        document.Setup(d => d.Language).Returns("CSharp");
        document.Setup(d => d.Type).Returns("Text");

        var lines = Logged(logger =>
        {
            var listener = new DocumentEventsListener(Dte(events).Object, logger);
            documentEvents.Raise(d => d.DocumentSaved += null, document.Object);
            listener.Stop();
            documentEvents.Raise(d => d.DocumentSaved += null, document.Object);
        });

        // Only the file extension of the full name is expected, here .cs from /src/Program.cs.
        Assert.Equal(new[] { "[DocumentEvents] DocumentSaved FullNameExtension=.cs Language=CSharp Type=Text" }, lines);
    }

    [Fact]
    public void CommandsAreLoggedByNameUntilStop()
    {
        const string guid = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
        var events = new Mock<Events>();
        var commandEvents = new Mock<CommandEvents>();
        events.Setup(e => e.get_CommandEvents("{00000000-0000-0000-0000-000000000000}", 0)).Returns(commandEvents.Object);
        var commands = new Mock<Commands2>();
        // Resolves the raised GUID and ID to a name, which the line must show instead of the
        // numbers.
        commands.Setup(c => c.Item(guid, 15).Name).Returns("Edit.Copy");
        var dte = Dte(events);
        dte.Setup(d => d.Commands).Returns(commands.Object);

        var lines = Logged(logger =>
        {
            var listener = new CommandEventsListener(dte.Object, logger);
            commandEvents.Raise(c => c.BeforeExecute += null, guid, 15, null, null, false);
            listener.Stop();
            commandEvents.Raise(c => c.BeforeExecute += null, guid, 15, null, null, false);
        });

        Assert.Equal(new[] { "[CommandEvents] BeforeExecute Edit.Copy" }, lines);
    }

    [Fact]
    public void EngineTabsAreLoggedByExtension()
    {
        var engine = new Mock<ITabsStudioEngine>();

        var lines = Logged(logger =>
        {
            // The listener is never stopped; it stays subscribed through the engine mock while the
            // three tabs are raised.
            new EngineListener(engine.Object, logger);
            foreach (var title in new[] { "Program.cs", "Makefile", ".gitignore" })
            {
                var titleManager = new Mock<ITitleManager>();
                titleManager.Setup(t => t.UntransformedTitle).Returns(title);
                engine.Raise(e => e.TabCreated += null, new TabEventArgs { Tab = new Tab { TitleManager = titleManager.Object } });
            }
        });

        // A title without a dot and one whose only dot comes first are both expected as
        // NoExtension.
        Assert.Equal(new[] { "[Engine] TabCreated .cs", "[Engine] TabCreated NoExtension", "[Engine] TabCreated NoExtension" }, lines);
    }

    [Fact]
    public void ProjectsAreLoggedWithTheirLanguageAndKind()
    {
        var lines = Logged(logger =>
        {
            var listener = new SolutionEventsListener(logger);
            foreach (var kind in new[] { "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", "{00000000-1111-2222-3333-444444444444}" })
            {
                var project = new Mock<Project>();
                project.Setup(p => p.Kind).Returns(kind);
                project.Setup(p => p.CodeModel.Language).Returns(CodeModelLanguageConstants.vsCMLanguageCSharp);
                object o = project.Object;
                var hierarchy = new Mock<IVsHierarchy>();
                // The mock hands the Project back through the out parameter only for the root item
                // and this property.
                hierarchy.Setup(h => h.GetProperty(VSConstants.VSITEMID_ROOT, -2027, out o)).Returns(0);
                listener.OnAfterOpenProject(hierarchy.Object, 1);
            }
        });

        // A recognised project kind is logged by name and an unrecognised one by its raw GUID.
        Assert.Equal(new[] {
            "[SolutionEvents] AfterOpenProject Added=1 CodeModel.Language=C# Kind=C# Project",
            "[SolutionEvents] AfterOpenProject Added=1 CodeModel.Language=C# Kind={00000000-1111-2222-3333-444444444444}" }, lines);
    }

    /// <summary>
    /// Stopping right after construction leaves the description as the only line.
    /// </summary>
    static string EnvironmentLine(string name, string version)
    {
        var events = new Mock<Events>();
        events.Setup(e => e.DTEEvents).Returns(new Mock<DTEEvents>().Object);
        var dte = Dte(events);
        dte.Setup(d => d.Name).Returns(name);
        dte.Setup(d => d.Version).Returns(version);
        dte.Setup(d => d.Edition).Returns("Professional");
        return Assert.Single(Logged(logger => new EnvironmentInfo(dte.Object, logger).Stop()));
    }

    [Fact]
    public void EnvironmentIsLoggedWithTheShellDetected()
    {
        // Version 10.0 is expected to be a WPF shell that is not an extension; the second host
        // name and version are expected to be both.
        Assert.StartsWith("[Environment] Name=Microsoft Visual Studio Version=10.0 Edition=Professional IsWpfShell=True IsExtension=False OS=",
            EnvironmentLine("Microsoft Visual Studio", "10.0"));
        Assert.Contains(" IsWpfShell=True IsExtension=True OS=",
            EnvironmentLine("Microsoft SQL Server Management Studio", "2015.0130.16000.28"));
    }

    [Fact]
    public void ModeChangesAreLoggedUntilStop()
    {
        var events = new Mock<Events>();
        var dteEvents = new Mock<DTEEvents>();
        events.Setup(e => e.DTEEvents).Returns(dteEvents.Object);
        var dte = Dte(events);
        dte.Setup(d => d.Name).Returns("Microsoft Visual Studio");
        dte.Setup(d => d.Version).Returns("10.0");

        var lines = Logged(logger =>
        {
            var info = new EnvironmentInfo(dte.Object, logger);
            dteEvents.Raise(d => d.ModeChanged += null, vsIDEMode.vsIDEModeDebug);
            info.Stop();
            dteEvents.Raise(d => d.ModeChanged += null, vsIDEMode.vsIDEModeDesign);
        });

        // Skip(1) drops the description line; the change raised after Stop must not appear.
        Assert.Equal(new[] { "[Environment] ModeChanged LastMode=vsIDEModeDebug" }, lines.Skip(1));
    }

    [Fact]
    public void OptionsLoadBackAndMoveFromTheOldPlace()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        new OptionsStorage(directory).Save(new Options { traceAllWPFLevels = true });
        Assert.True(new OptionsStorage(directory).Load().traceAllWPFLevels);

        // The old place is the assembly's location with the extension .tss; the finally block
        // deletes this copy so later runs do not read it.
        var oldPath = Path.ChangeExtension(typeof(Options).Assembly.Location, "tss");
        File.Copy(Path.Combine(directory, "Troubleshooter.tss"), oldPath, true);
        try
        {
            var newDirectory = Directory.CreateTempSubdirectory().FullName;
            // The new directory has no settings file, so Load must read the old one and write
            // Troubleshooter.tss into the new directory.
            Assert.True(new OptionsStorage(newDirectory).Load().traceAllWPFLevels);
            Assert.True(File.Exists(Path.Combine(newDirectory, "Troubleshooter.tss")));
        }
        finally
        {
            File.Delete(oldPath);
        }
    }
}
