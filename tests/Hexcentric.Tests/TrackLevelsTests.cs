using System.IO;
using Hexcentric;
using Xunit;

namespace Hexcentric.Tests
{
	public class TrackLevelsTests
	{
		[Fact]
		public void LevelsFollowLevelOrdersAndWrapToTheFirst()
		{
			string clDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + "/";
			Directory.CreateDirectory(clDir);
			File.WriteAllText(clDir + "LevelOrders.txt", "LevA\nLevB\n");
			CTrackLevels clTrack = new CTrackLevels();
			clTrack.SPath = clDir;
			int iInd;
			string clLev;

			clTrack.SNextLev = 2;
			clTrack.GetNextLev(out iInd, out clLev);
			Assert.Equal(2, iInd);
			Assert.Equal("LevB", clLev);

			clTrack.GetNextLev(out iInd, out clLev);
			Assert.Equal(1, iInd);
			Assert.Equal("LevA", clLev);
		}
	}
}
