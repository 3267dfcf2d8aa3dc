/*
 * Checks that AddInStub hands the IDE object, itself and the package to a wrapped
 * IDTExtensibility2 add-in when Connected is set. It also checks that clearing Connected reports a
 * host-shutdown disconnection.
 */
using System;
using System.Runtime.CompilerServices;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using FenreRix.TabsStudioE;
using Moq;
using Xunit;

public class TabsStudioEATests
{
    /// <summary>
    /// Records every OnConnection argument and the OnDisconnection mode; disconnectMode stays null
    /// until a disconnection arrives, so "never disconnected" can be told apart from any mode.
    /// </summary>
    class Addin : IDTExtensibility2
    {
        public object application, addInInst;
        public ext_ConnectMode connectMode;
        public ext_DisconnectMode? disconnectMode;
        public Array custom;

        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom_)
        {
            application = Application; connectMode = ConnectMode; addInInst = AddInInst; custom = custom_;
        }

        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom_) { disconnectMode = RemoveMode; }
        public void OnAddInsUpdate(ref Array custom_) { }
        public void OnStartupComplete(ref Array custom_) { }
        public void OnBeginShutdown(ref Array custom_) { }
    }

    [Fact]
    public void AddInStubConnectsAndDisconnectsTabsStudio()
    {
        var dte = new Mock<DTE2>().Object;
        var addin = new Addin();
        // GetUninitializedObject makes a package without running its constructor, which gives an
        // instance whose identity can be checked in the custom array.
        var package = RuntimeHelpers.GetUninitializedObject(typeof(TabsStudioEPackage));
        var stub = new AddInStub(dte, addin, (Microsoft.VisualStudio.Shell.Package)package);

        stub.Connected = true;
        Assert.True(stub.Connected);
        Assert.Same(dte, addin.application);
        Assert.Equal(ext_ConnectMode.ext_cm_Startup, addin.connectMode);
        Assert.Same(stub, addin.addInInst);
        Assert.Same(package, Assert.Single(addin.custom));
        Assert.Null(addin.disconnectMode);

        stub.Connected = false;
        Assert.False(stub.Connected);
        Assert.Equal(ext_DisconnectMode.ext_dm_HostShutdown, addin.disconnectMode);
    }
}
