namespace Hexcentric
{
	/// <summary>
	/// Summary description for CSetInputObj.
	/// </summary>
	public class CSetInputObj : CBaseSet
	{
        public CSetInputObj() 
        {
            m_eType = ESetType.InputSet;
        }

        public CInputObject m_clInputObj = null;
	}
}
