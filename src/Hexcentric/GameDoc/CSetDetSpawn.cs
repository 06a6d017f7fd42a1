namespace Hexcentric
{
	/// <summary>
	/// Summary description for CSetDetSpawn.
	/// </summary>
	public class CSetDetSpawn : CBaseSet
	{
        public CSetDetSpawn()
        {
            m_eType = ESetType.DetSpawnSet;
        }

        public CDetSpawn m_clDetSpawn = null;
	}
}
