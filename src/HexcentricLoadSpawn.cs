namespace Hexcentric {
	using System;

	public partial class CLoadSetupData {
		// A spawn location block of SpawnData.txt: "SpawnStart = FIRST_OPEN|RANDOM_STORED|COMPLETLY_RANDOM",
		// a count line, then that many "c r" board locations.
		private CSpawnLoc LoadSpawnLoc() {
			CSpawnLoc clRet = new CSpawnLoc();
			clRet.GSSpawnStartTypes = (ESpawnStartTypes)Enum.Parse(typeof(ESpawnStartTypes), m_clFile.ReadLine().Split(' ')[2]);

			int iNumLocs = Convert.ToInt32(m_clFile.ReadLine());
			while(--iNumLocs >= 0) {
				string[] s = m_clFile.ReadLine().Split(' ');
				clRet.AddLoc(new SBoardLoc(Convert.ToInt32(s[0]), Convert.ToInt32(s[1])));
			}

			return clRet;
		}
	}
}
