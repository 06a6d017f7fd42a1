namespace Hexcentric {
	using System;
	using Microsoft.DirectX;
	using System.Globalization;

	public partial class CLoadSetupData {
		// Body of one ParticleData.txt block (after its "System = TYPE" line): 6 lines
		// "MinV = f", "MaxV = f", "Length = x y z", "Width = x y z", "Center = x y z", "NumP = n".
		private CParticleData LoadParticleData(string clSystemType) {
			// Flame and spark data are stored in this variable, so both types derive from
			// CExplosionParticleData. Any system type that is neither flame nor spark falls back
			// to plain explosion data.
			CExplosionParticleData clRet;
			CBaseParticles.EParticleTypes eType = CBaseParticles.StringToType(clSystemType);
			if(CBaseParticles.EParticleTypes.FlameParticles == eType)
				clRet = new CFlameParticleData();
			else if(CBaseParticles.EParticleTypes.SparkParticles == eType)
				clRet = new CSparkParticleData();
			else
				clRet = new CExplosionParticleData();

			// Each line is split on single spaces and token 2 is the value, so "MinV = 1.5" needs
			// exactly one space on each side of "=". The invariant culture makes "." the decimal
			// separator on every locale.
			clRet.m_fMinV = (float)Convert.ToDouble(m_clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);
			clRet.m_fMaxV = (float)Convert.ToDouble(m_clFile.ReadLine().Split(' ')[2], CultureInfo.InvariantCulture);
			Vector3[] aVecs = new Vector3[3];
			for(int i = 0; i < 3; ++i) {
				// Reads three lines in file order, Length, Width and Center, each needing three
				// numbers after "=".
				string[] aLine = m_clFile.ReadLine().Split(' ');
				aVecs[i] = new Vector3((float)Convert.ToDouble(aLine[2], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aLine[3], CultureInfo.InvariantCulture), (float)Convert.ToDouble(aLine[4], CultureInfo.InvariantCulture));
			}
			clRet.m_stLength = aVecs[0];
			clRet.m_stWidth = aVecs[1];
			clRet.m_stCenter = aVecs[2];
			clRet.m_iNumP = Convert.ToInt32(m_clFile.ReadLine().Split(' ')[2]);
			return clRet;
		}

		// A spawn location block of SpawnData.txt: "SpawnStart = FIRST_OPEN|RANDOM_STORED|COMPLETLY_RANDOM",
		// a count line, then that many "c r" board locations.
		private CSpawnLoc LoadSpawnLoc() {
			CSpawnLoc clRet = new CSpawnLoc();
			clRet.GSSpawnStartTypes = (ESpawnStartTypes)Enum.Parse(typeof(ESpawnStartTypes), m_clFile.ReadLine().Split(' ')[2]);

			// The count line is a bare integer with no "Name =" prefix.
			int iNumLocs = Convert.ToInt32(m_clFile.ReadLine());
			// Runs exactly iNumLocs times. Zero or a negative count adds no locations.
			while(--iNumLocs >= 0) {
				string[] aLine = m_clFile.ReadLine().Split(' ');
				// Each location line is "c r", split on a single space.
				clRet.AddLoc(new SBoardLoc(Convert.ToInt32(aLine[0]), Convert.ToInt32(aLine[1])));
			}

			return clRet;
		}
	}
}
