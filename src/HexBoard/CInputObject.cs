using System.Collections;
using System.Windows.Forms;

namespace Hexcentric
{
	/// <summary>
	/// Stores pressed keys and maps each bound key to an assoc value (a button, equal to EInputTypes).
	/// The keys wait in a queue: each GetCurrInputAssocVal or GetCurrInput call takes the oldest one off it,
	/// so a caller handles one key per call and the next call gets the next key.
	/// </summary>
	public class CInputObject
	{
		/// <summary>Buttons; b0..b6 equal EInputTypes MOVE_HEX_UP..SET_HEX_PIECE.</summary>
		public enum EInputButtons
		{
			b0 = 0,
			b1 = 1,
			b2 = 2,
			b3 = 3,
			b4 = 4,
			b5 = 5,
			b6 = 6
		}

		private Hashtable	m_clKeyToAssoc = new Hashtable ();	// Keys -> int
		private Queue		m_clStored = new Queue ();			// Keys, oldest first
		private bool		m_bAcceptInput;
		private bool		m_bAcceptAllInput;

		public CInputObject ()
		{
		}

		/// <summary>
		/// Binds aKeys[ i ] (Keys) to aAssocVals[ i ] (int).
		/// </summary>
		public void AddKeysInputTypes ( ArrayList aKeys, ArrayList aAssocVals )
		{
			for ( int i = 0; i < aKeys.Count; ++i )
				m_clKeyToAssoc[ ( Keys )aKeys[ i ] ] = ( int )aAssocVals[ i ];
		}

		/// <summary>
		/// Rebinds iAssoc to eKey: the keys bound to iAssoc lose it, and eKey leaves any other assoc value.
		/// </summary>
		public void SetKeyForAssoc ( int iAssoc, Keys eKey )
		{
			foreach ( Keys eOld in new ArrayList ( m_clKeyToAssoc.Keys ) )
				if ( iAssoc == ( int )m_clKeyToAssoc[ eOld ] )
					m_clKeyToAssoc.Remove ( eOld );
			m_clKeyToAssoc[ eKey ] = iAssoc;
		}

		/// <summary>Off: AddInput stores nothing.</summary>
		public bool GSAcceptInput {
			get { return m_bAcceptInput; }
			set { m_bAcceptInput = value; }
		}

		/// <summary>On: AddInput stores any key, not only bound ones.</summary>
		public bool GSAcceptAllInput {
			get { return m_bAcceptAllInput; }
			set { m_bAcceptAllInput = value; }
		}

		public void AddInput ( Keys eKey )
		{
			if ( m_bAcceptInput && ( m_bAcceptAllInput || m_clKeyToAssoc.ContainsKey ( eKey ) ) )
				m_clStored.Enqueue ( eKey );
		}

		public bool InputStored ()
		{
			return ( 0 < m_clStored.Count );
		}

		public void ClearStoredInputs ()
		{
			m_clStored.Clear ();
		}

		/// <summary>
		/// Takes the oldest stored key off the queue and returns its assoc value (EInputTypes.NO_INPUT if it is unbound).
		/// </summary>
		public int GetCurrInputAssocVal ()
		{
			object clAssoc = m_clKeyToAssoc[ m_clStored.Dequeue () ];
			return ( null == clAssoc ) ? ( int )EInputTypes.NO_INPUT : ( int )clAssoc;
		}

		/// <summary>
		/// Takes the oldest stored key off the queue and returns it (as int, cast back to Keys).
		/// </summary>
		public int GetCurrInput ()
		{
			return ( int )( Keys )m_clStored.Dequeue ();
		}
	}
}
