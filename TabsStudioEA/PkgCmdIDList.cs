/*
 * Inclusive command ID range, 1000 through 1047, which gives 48 commands.
 */
namespace FenreRix.TabsStudioE
{
	static class PkgCmdIDList
	{
		public const int firstAddinCommand = 1000;
		public const int lastAddinCommand = 1047;
	};
}
