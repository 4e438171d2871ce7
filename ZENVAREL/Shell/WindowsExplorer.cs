/*
 * Starts Explorer on a folder or with an item selected, or opens an item through the shell, each
 * on a new STA thread so the caller does not wait. The static methods choose a Behaviour, and the
 * thread's ExploreItem turns it into a program and arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZENVAREL.Shell
{
	/// <summary>
	/// Shows a folder or item in Windows Explorer, or opens an item, on a separate STA thread.
	/// </summary>
	public class WindowsExplorer
	{
		private readonly string m_strTarget;
		private readonly Behaviour m_Behaviour;

		private WindowsExplorer (string strTarget, Behaviour behaviour)
		{
			m_strTarget = strTarget;
			m_Behaviour = behaviour;

			Thread thread = new Thread( new ThreadStart( this.ExploreItem ) );
			thread.TrySetApartmentState( ApartmentState.STA );
			thread.Start();
		}

		public static void ExploreItem (string strTarget)
		{
			new WindowsExplorer( strTarget, Behaviour.ExploreItem );
		}

		public static void ExploreFolder (string strFolder)
		{
			new WindowsExplorer( strFolder, Behaviour.ExploreFolder );
		}

		public static void OpenItem (string strTarget)
		{
			new WindowsExplorer( strTarget, Behaviour.OpenItem );
		}

		protected void ExploreItem ()
		{
			try
			{
				string strFile;
				string strArgs;

				if ( m_Behaviour == Behaviour.ExploreFolder || m_Behaviour == Behaviour.ExploreItem )
				{
					strFile = Path.Combine( Environment.ExpandEnvironmentVariables( "%SystemRoot%" ), "explorer.exe" );
					if ( m_Behaviour == Behaviour.ExploreFolder )
						strArgs = QuoteArgument( m_strTarget );
					else
						strArgs = string.Format( "/select, {0}", QuoteArgument( m_strTarget ) );
				}
				else
				{
					// OpenItem runs the target itself, and the shell picks the program for its
					// file type.
					strFile = m_strTarget;
					strArgs = string.Empty;
				}

				// File.Exists is false for folders and missing paths, so OpenItem starts nothing
				// for them; any failure is dropped silently.
				if ( File.Exists( strFile ) )
				{
					Process proc = new Process();
					ProcessStartInfo psi = new ProcessStartInfo( strFile, strArgs )
					{
						WindowStyle = ProcessWindowStyle.Normal,
						UseShellExecute = m_Behaviour == Behaviour.OpenItem,
						ErrorDialog = true
					};
					proc.StartInfo = psi;
					proc.Start();
					proc.Dispose();
				}
			}
			catch ( Exception )
			{
			}
		}

		private static string QuoteArgument (string strArg)
		{
			if ( string.IsNullOrEmpty( strArg ) )
				return strArg;

			// Quotes are stripped before wrapping, so a"b c becomes "ab c" and cannot end the
			// argument early; null or empty input is returned unchanged.
			return "\"" + strArg.Replace( "\"", string.Empty ) + "\"";
		}

		private enum Behaviour
		{
			ExploreFolder,
			ExploreItem,
			OpenItem
		}
	}
}
