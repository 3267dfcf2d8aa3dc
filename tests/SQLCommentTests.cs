/*
 * Exercises the SQL comment add-in: TabManager's reaction to tab and extension events, the two
 * commands, and saving options. Tabs and extensions get Moq title managers whose Transforms is a
 * real list, so the transforms the add-in adds can be read back. Each extension's window returns a
 * text document holding the given script.
 */
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Moq;
using TabsStudioExt;
using TabsStudioSQLComment;
using Xunit;

public class SQLCommentTests
{
    /// <summary>
    /// The header line names the procedure that the tests expect as the comment; a later test swaps
    /// that name to tell two extensions apart.
    /// </summary>
    const string Script = "USE [Shop]\n/****** Object:  StoredProcedure [dbo].[GetOrders]    Script Date: 12/11/2026 ******/\nGO\n";

    static Mock<ITitleManager> TitleManager(string title)
    {
        var titleManager = new Mock<ITitleManager>();
        titleManager.Setup(t => t.UntransformedTitle).Returns(title);
        // Returns gives back the same list instance on every read, so a transform added through
        // one read shows up in later reads.
        titleManager.Setup(t => t.Transforms).Returns(new List<TitleTransform>());
        return titleManager;
    }

    static TabExtension Extension(string title, string text)
    {
        var textDocument = new Mock<TextDocument>();
        // The mocked chain returns the whole text for any GetText argument, whatever end point the
        // add-in asks for.
        textDocument.Setup(t => t.StartPoint.CreateEditPoint().GetText(It.IsAny<object>())).Returns(text);
        var window = new Mock<EnvDTE.Window>();
        window.Setup(w => w.Document.Object("TextDocument")).Returns(textDocument.Object);
        return new TabExtension { Window = window.Object, TitleManager = TitleManager(title).Object, IsExtensionActive = true };
    }

    static Tab NewTab(string title, params TabExtension[] extensions)
    {
        return new Tab { TitleManager = TitleManager(title).Object, TabExtensions = new List<TabExtension>(extensions), IsTabSelected = true };
    }

    /// <summary>
    /// Yields null with no transform and the first replacement otherwise; the assertion fails the
    /// test if more than one transform was stacked.
    /// </summary>
    static string Comment(ITitleManager titleManager)
    {
        Assert.True(titleManager.Transforms.Count <= 1);
        return titleManager.Transforms.Count == 0 ? null : titleManager.Transforms[0].Replacement;
    }

    [Fact]
    public void NewPoorlyNamedTabGetsTheProcedureNameFromItsDocument()
    {
        var tabManager = new TabManager(new Options());
        var tab = NewTab("SQLQuery1.sql", Extension("SQLQuery1.sql", Script));

        tabManager.OnTabCreated(new TabEventArgs { Tab = tab });

        var transform = Assert.Single(tab.TitleManager.Transforms);
        // ^.*$ matches the whole title and $_ in a .NET replacement inserts the entire input, so
        // "SQLQuery1.sql" is shown as "SQLQuery1.sql GetOrders".
        Assert.Equal("^.*$", transform.Pattern);
        Assert.Equal("$_ GetOrders", transform.Replacement);
        Assert.Equal("[SQLComment]", transform.Id);
        Mock.Get(tab.TitleManager).Verify(t => t.ApplyTransforms(), Times.Once);

        var named = NewTab("Orders.sql", Extension("Orders.sql", Script));
        tabManager.OnTabCreated(new TabEventArgs { Tab = named });
        Assert.Empty(named.TitleManager.Transforms);
    }

    [Fact]
    public void CommentMovesBetweenTabAndExtensions()
    {
        var tabManager = new TabManager(new Options());
        var first = Extension("SQLQuery1.sql", Script);
        var tab = NewTab("SQLQuery1.sql", first);
        tabManager.OnTabCreated(new TabEventArgs { Tab = tab });

        // With two extensions the tab title must carry no comment and the new extension gets its
        // own; after the second one is destroyed, the tab title carries the GetOrders comment
        // again.
        var second = Extension("SQLQuery1.sql", Script.Replace("GetOrders", "GetCustomers"));
        tab.TabExtensions.Add(second);
        tabManager.OnTabExtensionCreated(new TabExtensionEventArgs { Tab = tab, TabExtension = second });
        Assert.Null(Comment(tab.TitleManager));
        Assert.Equal("$_ GetCustomers", Comment(second.TitleManager));

        tabManager.OnTabExtensionDestroyed(new TabExtensionEventArgs { Tab = tab, TabExtension = second });
        Assert.Equal("$_ GetOrders", Comment(tab.TitleManager));
    }

    /// <summary>
    /// Builds the commands on a mocked engine whose GetTabs returns the given groups, with a
    /// CommandsImpl over a fresh TabManager.
    /// </summary>
    static TabsStudioSQLComment.Commands NewCommands(Mock<DTE2> dte, params Tabs[] tabs)
    {
        var engine = new Mock<ITabsStudioEngine>();
        engine.Setup(e => e.GetTabs()).Returns(new List<Tabs>(tabs));
        var tabManager = new TabManager(new Options());
        return new TabsStudioSQLComment.Commands(engine.Object, dte.Object, new CommandsImpl(tabManager, engine.Object, dte.Object));
    }

    /// <summary>
    /// The version chooses the host case: the registration theory below expects 10.0 to register
    /// the commands and 14.0 not to.
    /// </summary>
    static Mock<DTE2> Dte(string version)
    {
        var dte = new Mock<DTE2>();
        dte.Setup(d => d.Name).Returns("Microsoft Visual Studio");
        dte.Setup(d => d.Version).Returns(version);
        return dte;
    }

    [Fact]
    public void SetSQLCommentFromSelectionCommentsTheSelectedTab()
    {
        var selection = new Mock<TextSelection>();
        var dte = Dte("14.0");
        dte.Setup(d => d.ActiveDocument.Selection).Returns(selection.Object);
        var other = NewTab("SQLQuery2.sql", Extension("SQLQuery2.sql", ""));
        other.IsTabSelected = false;
        var tab = NewTab("SQLQuery1.sql", Extension("SQLQuery1.sql", ""));
        // Only the second group is selected, and in it only tab keeps the IsTabSelected that
        // NewTab sets, so the command must comment tab alone.
        var commands = NewCommands(dte,
            new Tabs { IsGroupSelected = false, TabList = new List<Tab> { NewTab("SQLQuery3.sql", Extension("SQLQuery3.sql", "")) } },
            new Tabs { IsGroupSelected = true, TabList = new List<Tab> { other, tab } });
        object input = null, output = null;
        bool handled = false;

        selection.Setup(s => s.Text).Returns("");
        commands.Exec("TabsStudio.Connect.SetSQLCommentFromSelection", vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
        Assert.True(handled);
        Assert.Null(Comment(tab.TitleManager));

        selection.Setup(s => s.Text).Returns("Monthly report");
        commands.Exec("TabsStudio.Connect.SetSQLCommentFromSelection", vsCommandExecOption.vsCommandExecOptionDoDefault, ref input, ref output, ref handled);
        Assert.Equal("$_ Monthly report", Comment(tab.TitleManager));
        Assert.Null(Comment(other.TitleManager));

        // from the tab's context menu, a tab of one extension shows the comment in its own title
        var fromMenu = NewTab("SQLQuery4.sql", Extension("SQLQuery4.sql", ""));
        // The selection mock still returns "Monthly report" here, which is why that text is
        // expected.
        new CommandsImpl(new TabManager(new Options()), null, dte.Object).CommentFromSelectionTab(fromMenu);
        Assert.Equal("$_ Monthly report", Comment(fromMenu.TitleManager));
    }

    [Fact]
    public void QueryStatusEnablesBothCommands()
    {
        var commands = NewCommands(Dte("14.0"));
        object text = null;
        foreach (var name in new[] { "TabsStudio.Connect.SetSQLComment", "TabsStudio.Connect.SetSQLCommentFromSelection" })
        {
            // The status starts as Unsupported, so a match proves QueryStatus overwrote it, while
            // an unknown name must leave it unchanged.
            var status = vsCommandStatus.vsCommandStatusUnsupported;
            commands.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
            Assert.Equal(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled, status);
        }

        var other = vsCommandStatus.vsCommandStatusUnsupported;
        commands.QueryStatus("TabsStudio.Connect.Other", vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref other, ref text);
        Assert.Equal(vsCommandStatus.vsCommandStatusUnsupported, other);
    }

    [Theory]
    [InlineData("10.0", 1)]
    [InlineData("14.0", 0)]
    public void CommandsAreRegisteredOnlyWhereTheHostIsNotAnExtension(string version, int times)
    {
        var dte = Dte(version);
        var registered = new Mock<Commands2>();
        dte.Setup(d => d.Commands).Returns(registered.Object);

        // Registration is expected during construction: once for each command name under 10.0 and
        // never under 14.0.
        NewCommands(dte);

        foreach (var name in new[] { "SetSQLComment", "SetSQLCommentFromSelection" })
            registered.Verify(c => c.AddNamedCommand2(It.IsAny<AddIn>(), name, It.IsAny<string>(), It.IsAny<string>(), true, 36,
                ref It.Ref<object[]>.IsAny, It.IsAny<int>(), It.IsAny<int>(), vsCommandControlType.vsCommandControlTypeButton), Times.Exactly(times));
    }

    [Fact]
    public void OptionsLoadBackFromTheSettingsDirectory()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        // A new directory has no settings file, so Load must return the defaults.
        var defaults = new OptionsStorage(directory).Load();
        Assert.Equal(new Options().commentRegex, defaults.commentRegex);

        new OptionsStorage(directory).Save(new Options { commentRegex = "Table (?<M>\\w+)", tabNameFilter = "Query" });

        Assert.True(File.Exists(Path.Combine(directory, "SQLComment.tss")));
        var loaded = new OptionsStorage(directory).Load();
        Assert.Equal("Table (?<M>\\w+)", loaded.commentRegex);
        Assert.Equal("Query", loaded.tabNameFilter);
        // A field that was not set before saving must load back with its default value.
        Assert.Equal(new Options().transformReplacement, loaded.transformReplacement);
    }
}
