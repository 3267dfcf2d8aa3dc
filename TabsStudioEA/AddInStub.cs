/*
 * Stands in for the EnvDTE.AddIn host object so that an IDTExtensibility2 add-in can run inside a
 * package. Only Connected does any work, forwarding to the add-in's OnConnection or
 * OnDisconnection; every other member throws NotImplementedException.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace FenreRix.TabsStudioE
{
	class AddInStub : AddIn
	{
		DTE2 dte;
		Extensibility.IDTExtensibility2 addin;
		Package package;
		bool connected;

		public AddInStub( DTE2 dte_, Extensibility.IDTExtensibility2 addin_, Package package_ )
		{
			dte = dte_;
			addin = addin_;
			package = package_;
			connected = false;
		}

		public AddIns Collection
		{
			get { throw new System.NotImplementedException(); }
		}

		public bool Connected
		{
			get { return connected; }
			// Setting true passes the package inside the custom array, with startup as the connect
			// mode. Setting false calls OnDisconnection as a host shutdown. The value is not
			// compared with the current state, so setting true twice calls OnConnection twice.
			set
			{
				System.Array custom;
				if ( value )
				{
					custom = new object[] { package };
					addin.OnConnection( dte, Extensibility.ext_ConnectMode.ext_cm_Startup, this, ref custom );
				}
				else
				{
					custom = null;
					addin.OnDisconnection( Extensibility.ext_DisconnectMode.ext_dm_HostShutdown, ref custom );
				}

				// Updated only after the add-in call returns, so an exception from the add-in
				// leaves the old value in place.
				connected = value;
			}
		}

		public string Description
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public DTE DTE
		{
			get { throw new System.NotImplementedException(); }
		}

		public string Guid
		{
			get { throw new System.NotImplementedException(); }
		}

		public string Name
		{
			get { throw new System.NotImplementedException(); }
		}

		public object Object
		{
			get { throw new System.NotImplementedException(); }
			set { throw new System.NotImplementedException(); }
		}

		public string ProgID
		{
			get { throw new System.NotImplementedException(); }
		}

		public string SatelliteDllPath
		{
			get { throw new System.NotImplementedException(); }
		}

		public void Remove()
		{
			throw new System.NotImplementedException();
		}
	}
}
