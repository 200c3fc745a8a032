using WinShell = IWshRuntimeLibrary;
using Meldedex.MediaCenter.Dvrms.Metadata;

namespace Dalvatec.WMVHelper
{
	/// <summary>
	/// Represents a collection of methods that will handle a reader event.
	/// </summary>
	public delegate void ReaderEventHandler(object sender, ReaderEventArgs e);
}
