using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hexcentric.Tests
{
	/// <summary>
	/// A fresh copy of the game's data folders (copied next to the test assembly by the build) as the working folder,
	/// since the game opens its files relative to it. Dispose goes back to the folder before.
	/// </summary>
	public sealed class GameFolder : IDisposable
	{
		private readonly string m_clOldDir = Environment.CurrentDirectory;
		/// <summary>
		/// A random name gives each instance its own folder, so tests never share or overwrite each
		/// other's files.
		/// </summary>
		public readonly string m_clDir = Path.Combine(Path.GetTempPath(), "hexcentric-" + Path.GetRandomFileName());

		public GameFolder()
		{
			// CodeBase is used, not Location, because under shadow copying Location can point away
			// from the build folder that holds the data folders.
			string clFrom = Path.GetDirectoryName(new Uri(typeof(GameFolder).Assembly.CodeBase).LocalPath);
			foreach (string clSub in new[] { "Options", "Menu", "MeshData", "Sounds", "ObjDataFiles", "ScoreMode", "ChallengeMode", "ProgressMode", "NetworkMode" })
				Copy(Path.Combine(clFrom, clSub), Path.Combine(m_clDir, clSub));
			File.Copy(Path.Combine(clFrom, "MiniBoardSprite.txt"), Path.Combine(m_clDir, "MiniBoardSprite.txt"));
			// This is set last, so a copy that throws leaves the working folder unchanged.
			Environment.CurrentDirectory = m_clDir;
		}

		private static void Copy(string clFrom, string clTo)
		{
			// The target is created first so File.Copy has somewhere to write, and so an empty
			// source folder still appears in the copy.
			Directory.CreateDirectory(clTo);
			foreach (string clFile in Directory.GetFiles(clFrom))
				File.Copy(clFile, Path.Combine(clTo, Path.GetFileName(clFile)));
			foreach (string clDir in Directory.GetDirectories(clFrom))
				Copy(clDir, Path.Combine(clTo, Path.GetFileName(clDir)));
		}

		public void Dispose()
		{
			// Windows cannot delete a folder that is the current directory, so the old folder is
			// restored before the delete.
			Environment.CurrentDirectory = m_clOldDir;
			Directory.Delete(m_clDir, true);
		}
	}
}
