/*
 * Checks how TabInfo classifies an IDE window from its document path. Controllers and views get a
 * group name and a root directory, and every other window is expected to be Unknown.
 */
using System;
using EnvDTE;
using Moq;
using TabsStudioMvcGroup;
using Xunit;

public class MvcGroupTests
{
    /// <summary>
    /// Moq's recursive setup creates the Document object, so only the path needs to be given.
    /// </summary>
    static Window DocumentWindow(string fullName)
    {
        var window = new Mock<Window>();
        window.Setup(w => w.Type).Returns(vsWindowType.vsWindowTypeDocument);
        window.Setup(w => w.Document.FullName).Returns(fullName);
        return window.Object;
    }

    [Fact]
    public void ControllersAndViewsAreGroupedByNameUnderTheirRoot()
    {
        var controller = new TabInfo(DocumentWindow("/src/Shop/Controllers/HomeController.cs"));
        Assert.Equal(TabType.Controller, controller.type);
        Assert.Equal("Home", controller.groupName);
        Assert.Equal("/src/Shop", controller.rootDirectory);

        var view = new TabInfo(DocumentWindow("/src/Shop/Views/Home/Index.cshtml"));
        Assert.Equal(TabType.View, view.type);
        Assert.Equal("Home", view.groupName);
        Assert.Equal("/src/Shop", view.rootDirectory);
    }

    [Fact]
    public void OtherWindowsAreUnknown()
    {
        Assert.Equal(TabType.Unknown, new TabInfo(DocumentWindow("/src/Shop/Models/Order.cs")).type);
        // A file under Controllers whose name lacks the Controller suffix is expected to stay
        // Unknown, as is a model file.
        Assert.Equal(TabType.Unknown, new TabInfo(DocumentWindow("/src/Shop/Controllers/Helpers.cs")).type);

        var toolWindow = new Mock<Window>();
        toolWindow.Setup(w => w.Type).Returns(vsWindowType.vsWindowTypeToolWindow);
        Assert.Equal(TabType.Unknown, new TabInfo(toolWindow.Object).type);

        var noPath = new Mock<Window>();
        noPath.Setup(w => w.Type).Returns(vsWindowType.vsWindowTypeDocument);
        // A FullName getter that throws must still give Unknown, with no exception leaving the
        // constructor.
        noPath.Setup(w => w.Document.FullName).Throws(new ArgumentException());
        Assert.Equal(TabType.Unknown, new TabInfo(noPath.Object).type);
    }
}
