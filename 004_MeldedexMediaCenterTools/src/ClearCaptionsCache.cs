/*
 * Clears the closed captions cache for each path given on the command line, printing success or
 * the failure message for each path.
 */
using System;
using Meldedex.MediaCenter.Dvrms.ClosedCaptions;

namespace Meldedex.MediaCenter.Tools
{
	internal sealed class ClearCaptionsCache
	{
		private static void Main(string[] args)
		{
			// go through each file parameter, deleting its closed captions cache
			foreach (string file in args)
			{
				// Catching per path lets one failure be reported without stopping the remaining
				// paths.
				try
				{
					ClosedCaptionsParser.ClearCaptionsCache(file);
					Console.WriteLine("Deleted cache for " + file + ".");
				}
				catch (Exception exc)
				{
					Console.WriteLine("Unable to delete cache for " + file + "." + exc.Message);
				}
			}
		}
	}
}
