using System;

namespace Hexcentric
{
	/// <summary>
	/// Sets up a transform mod (move, scale or rotate) on a hex; loaded from a "type / time / x y z" block.
	/// </summary>
	public abstract class CCreateTransformMod
	{
		/// <summary>
		/// true: the hex starts changed (moved by, scaled to or turned by the stored vector) and animates back to how it was;
		/// false: it animates from how it is to the changed state.
		/// </summary>
		public abstract void SetHex ( CBaseHex clHex, bool bStartWithOffset );

		public EControlTransformType GType {
			get {
				if ( this is CSetMove )
					return EControlTransformType.ControlMove;
				if ( this is CSetScale )
					return EControlTransformType.ControlScale;
				return EControlTransformType.ControlRotate;
			}
		}

		/// <summary>
		/// The enum name: "None", "ControlMove", "ControlScale" or "ControlRotate"; anything else throws.
		/// </summary>
		public static EControlTransformType ControlTransformTypeOfString ( string clType )
		{
			return ( EControlTransformType )Enum.Parse ( typeof ( EControlTransformType ), clType );
		}
	}
}
