using System;
using System.Collections;
using Microsoft.DirectX.Direct3D;

namespace Hexcentric
{
	/// <summary>
	/// Summary description for CPieceGenerator.
    /// 
    /// Used to generate pieces of specific types.  Use the GenerateType call
    /// to generate pieces using the EObjectTypes enumeration.  The EObjectTypes
    /// enumeration references the object being generated of the piece.
	/// </summary>
	public class CPieceGenerator
	{
        /// <summary>
        /// Tells the generator to store the data passed
        /// </summary>
        /// <param name="clData"></param>
        public void StoreObjectData(CBaseObjectData clData)
        {
            InsertDataType(clData);

            // Storing GAME_PIECE data resets the colour count to every segment ID but the last,
            // which is the blank segment. Five IDs give four colours. Any earlier SNumColorsToUse
            // value is lost, so set it after this.
            if (EObjectTypes.GAME_PIECE == clData.GType)
            {
                m_iNumColorsUse = ((CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE)).m_aSegIDs.Length - 1;
            }
        }

        /// <summary>
        /// Used to get the data of a specific type
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public CBaseObjectData GetDataType(EObjectTypes eType)
        {
            // InsertDataType keeps one entry per type, so the first match is the only one. This
            // returns null for a type never stored. The generators cast and use the result
            // directly, so GAME_PIECE data and the piece's own data must be stored first.
            foreach (CBaseObjectData clData in m_clDataObjs)
            {
                if (eType == clData.GType)
                {
                    return clData;
                }
            }
            
            return null;
        }

        ArrayList m_clDataObjs = null; //An array of CBaseObjectData
                                        //The data to generate the objects from
        CParticleManagers m_clParticlMs = null;
        System.Random m_clRand = null;
        bool m_bReuseColorAllowed;
        /// <summary>
        /// Stays 0 until GAME_PIECE data is stored or SNumColorsToUse is set.
        /// </summary>
        int m_iNumColorsUse;

        /// <summary>
        /// Basic constructor
        /// </summary>
		public CPieceGenerator()
		{
            m_clRand = new Random();   
            m_bReuseColorAllowed = true;
            m_clDataObjs = new ArrayList();
		}

        
        /// <summary>
        /// Inserts a data type into the data typed stored by the object.
        /// Replaces the last stored one of that type.
        /// </summary>
        /// <param name="clData"></param>
        private void InsertDataType(CBaseObjectData clData)
        {
            // Replacing in place keeps at most one entry per GType.
            for (int iIndex = 0; iIndex < m_clDataObjs.Count; iIndex++)
            {
                if(((CBaseObjectData)m_clDataObjs[iIndex]).GType == clData.GType)
                {
                    m_clDataObjs[iIndex] = clData;
                    return;
                }
            }

            m_clDataObjs.Add(clData);
        }
		
        /// <summary>
        /// Used to get open segment indexes
        /// </summary>
        /// <param name="iSeg"></param>
        /// <param name="aSegs"></param>
        /// <returns></returns>
        private int FirstOpen(int iSeg, int[] aSegs)
        {                
            // Picks a direction at random and walks from iSeg to the nearest slot still holding
            // -1, wrapping at both ends. It never returns if no slot holds -1. SetRandHex fills
            // six slots with six calls, so each call still finds one.
            if (0 == m_clRand.Next(2))
            {         
                while (-1 != aSegs[iSeg])
                {
                    iSeg++;

                    if (CHexcentricConstants.C_FULL_AROUND_HEX <= iSeg)
                    {
                        iSeg = 0;
                    }
                }
            }
            else
            {
                // Walking backward wraps to slot 5, the last of six.
                while (-1 != aSegs[iSeg])
                {
                    iSeg--;

                    if (0 > iSeg)
                    {
                        iSeg = 5;
                    }
                }
            }

            return iSeg;
        }

        /// <summary>
        /// Calls a generate method based on the value passed in.  Offers
        /// a more general method for generating a piece
        /// </summary>
        /// <param name="eType"></param>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateType(EObjectTypes eType, CObjectManager clObjM)
        { 
            // Each type maps to one generator. MYSTERY_PIECE here gives a single-colour hidden
            // piece, not the mixed one from GenerateRandomMysteryPiece. Types without a case, such
            // as NONE and PIECE_SEGMENT, throw.
            switch (eType)
            {
                case EObjectTypes.ACID_ITEM:
                    return GenerateRandomAcidHex(clObjM);
                case EObjectTypes.ATTACK_ITEM:
                    return GenerateAttackItem(clObjM);
                case EObjectTypes.BOMB_ITEM:
                    return GenerateRandomBombHex(clObjM);
                case EObjectTypes.FIRE_ITEM:
                    return GenerateRandomFireHex(clObjM);
                case EObjectTypes.GAME_PIECE:
                    return GenerateRandomHex(clObjM);
                case EObjectTypes.LINK_REQ_PIECE:
                    return GenerateRandomLinkReqPiece(clObjM);
                case EObjectTypes.MAGIC_PIECE:
                    return GenerateMagicPiece(clObjM);
                case EObjectTypes.MYSTERY_PIECE:
                    return GenerateMysteryPiece(clObjM);
                case EObjectTypes.PLACEMENT_REQ_PIECE:
                    return GeneratePlacementReqPiece(clObjM);
                case EObjectTypes.STEEL_PIECE:
                    return GenerateSteelHex(clObjM);
                default:
                    throw new Exception("Unhandled piece type: " + eType.ToString());
            }
        }

        /// <summary>
        /// Generates a random hex using hte provided object manager.
        /// Uses a blank hex
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateRandomHex(CObjectManager clObjM)
        {
            // The blank hex supplies the mesh, the transform and unlinkable blank segments.
            // Linkability and random colours are then applied on top.
            CBaseHex clPiece = GenerateBlankHex(clObjM);

            if (null == clPiece)
            {
                return null;
            }
            
            clPiece.GSLinkable = true;
            SetRandHex(clPiece);
            
            return clPiece;
        }

        /// <summary>
        /// Generates a random hex with a magic piece
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateMagicPiece(CObjectManager clObjM)
        {
            CBaseHexData clHexData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CMagicPieceData clMagicData = (CMagicPieceData)GetDataType(EObjectTypes.MAGIC_PIECE);
            CMagicPiece clPiece = clObjM.GetMagicPiece();

            if (null == clPiece)
            {
                return null;
            }

            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clHexData.m_stMeshID));
            clPiece.GetBaseTransform().Copy(clHexData.m_clTransform);
            clPiece.SetValues(clMagicData.m_clTexture, clMagicData.m_iSegVal, true);
            
            return clPiece;
        }

        /// <summary>
        /// Used to generate a mystery piece that has not yet been
        /// revealed.
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateMysteryPiece(CObjectManager clObjM)
        {
            // The colour comes from the first m_iNumColorsUse segment IDs, so the blank is never
            // chosen. GenerateWithSegVal routes MYSTERY_PIECE to GenerateRandomMysteryPiece,
            // paints all six segments that colour and hides them again, so the cast holds.
            CBaseHexData clHexData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);

            //First generate the object with a segment value almost exactly like
            //the final one will be (GenerateWithSegVal hides it)
            CMysteryPiece clPiece = (CMysteryPiece)GenerateWithSegVal(
                EObjectTypes.MYSTERY_PIECE, 
                clHexData.m_aSegIDs[m_clRand.Next(m_iNumColorsUse)], clObjM);

            if (null == clPiece)
            {
                return null;
            }

            return clPiece;
        }

        /// <summary>
        /// Used to generate a mystery piece that has not yet been revealed.
        /// This variant does not have all of its outer segments the same,
        /// but still has its texture be distinct
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateRandomMysteryPiece(CObjectManager clObjM)
        {
            CBaseHexData clHexData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CMysteryPieceData clMystData = (CMysteryPieceData)GetDataType(EObjectTypes.MYSTERY_PIECE);
            CMysteryPiece clPiece = clObjM.GetMysteryPiece();

            if (null == clPiece)
            {
                return null;
            }

            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clHexData.m_stMeshID));

            // Segments are set before SetAsMystery so that it keeps the real colours for Reveal
            // while the mystery texture shows.
            clPiece.GetBaseTransform().Copy(clHexData.m_clTransform);

            //Now set its outer segments the rand way
            SetRandHex(clPiece);
            //Now set the mystery piece stuff
            clPiece.SetAsMystery(clMystData.m_clTexture);
            return clPiece;
        }

        /// <summary>
        /// Used to generate a link requirement piece using the object
        /// manager.
        /// </summary>
        /// <returns></returns>
        public CLinkReqPiece GenerateRandomLinkReqPiece(CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CLinkReqPieceData clLinkData = (CLinkReqPieceData)GetDataType(EObjectTypes.LINK_REQ_PIECE);
            CLinkReqPiece clPiece = clObjM.GetLinkReqPiece();

            if (null == clPiece)
            {
                return null;
            }

            //Set the object up
            clPiece.GSLinkable=true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));
            clPiece.GetBaseTransform().Copy(clData.m_clTransform);

            //Set the rand stuff
            SetRandHex(clPiece);
            // One entry pairs an int link requirement (key) with its symbol texture (value), so
            // the symbol always matches the requirement.
            DictionaryEntry clEntry = clLinkData.GRandomValue;
            clPiece.GSLinkReq = ((int)clEntry.Key);

            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clLinkData.m_stMeshID));
            clPiece.GSymbolObj.SetTexture(0, (CTexture)clEntry.Value);
            clPiece.GSymbolObj.Transform.Copy(clLinkData.m_clTransform);

            return clPiece;
        }

        /// <summary>
        /// Used to generate a placement requirment piece, where the piece
        /// cannot be linked until a specific number of pieces are placed.
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CPlacementReqPiece GeneratePlacementReqPiece(CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CPlacementReqPieceData clPlaceData = (CPlacementReqPieceData)GetDataType(EObjectTypes.PLACEMENT_REQ_PIECE);
            CPlacementReqPiece clPiece = clObjM.GetPlacementReqPiece();

            if (null == clPiece)
            {
                return null;
            }

            //Set the object up
            clPiece.GSLinkable = false;
            // This piece starts unlinkable. All six segments use the placement segment texture and
            // ID rather than a colour.
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));
            clPiece.GetBaseTransform().Copy(clData.m_clTransform);

            //Set up the segments
            for (int iSeg = 0; iSeg < CHexcentricConstants.C_FULL_AROUND_HEX; ++iSeg)
            {
                clPiece.SetSeg(iSeg, clPlaceData.m_clSegTexture, clPlaceData.m_iSegID);
            }
     
            //Now set up the symbols
            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clPlaceData.m_stMeshID));
            clPiece.SSymbolTextures = clPlaceData.m_clTexAndVals;
            clPiece.GSymbolObj.Transform.Copy(clPlaceData.m_clTransform);

            //Set the requirement to 7, some value that cannot be met
            clPiece.SetReq(7);
            return clPiece;
        }

        /// <summary>
        /// Used to generate a random acid hex using a particular object
        /// manager object
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateRandomAcidHex(CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CAcidItemData clAcidData = (CAcidItemData)GetDataType(EObjectTypes.ACID_ITEM);
            CAcidItem clPiece = clObjM.GetAcidItem();

            if (null == clPiece)
            {
                return null;
            }

            //Do the object setup
            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));

            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clAcidData.m_stMeshID));
            clPiece.GSymbolObj.SetTexture(0, clAcidData.m_clTexture);
            clPiece.GSMeltTime = clAcidData.m_fMeltTime;
            clPiece.GSymbolObj.Transform.Copy(clAcidData.m_clTransform);

            clPiece.GetBaseTransform().Copy(clData.m_clTransform);

            clPiece.SMeltScale = new Microsoft.DirectX.Vector3(1.2f, 0.00001f, 1.2f);

            //Set the pieces outer segments so that it generates randomly
            SetRandHex(clPiece);
                        
            return clPiece;
        }
        

        /// <summary>
        /// Generates a random attack type using the specified manager
        /// </summary>
        /// <param name="eType"></param>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CAttackItem GenerateAttackItem(CAttackItem.EAttackTypes eType, CObjectManager clObjM)
        {
            // This overload takes a caller-chosen attack type. Its setup otherwise matches the
            // random overload below.
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CAttackItemData clAttData = (CAttackItemData)GetDataType(EObjectTypes.ATTACK_ITEM);
            CAttackItem clPiece = clObjM.GetAttackItem();

            if (null == clPiece)
            {
                return null;
            }

            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));
            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(clAttData.GetSymbolMesh(eType)));
            clPiece.GSymbolObj.SetTexture(0, clAttData.GetSymbolTexture(eType));
            clPiece.SetAttackType(eType);
            clPiece.GSymbolObj.Transform.Copy(clAttData.m_clTransform);

            clPiece.GetBaseTransform().Copy(clData.m_clTransform);

            //Set some rand stuff
            SetRandHex(clPiece);

            return clPiece;
        }

        /// <summary>
        /// Generates an attack item using the defualt rand stuff
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CAttackItem GenerateAttackItem(CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CAttackItemData clAttData = (CAttackItemData)GetDataType(EObjectTypes.ATTACK_ITEM);
            // Picks an attack type from 0 up to but excluding NONE, so NONE must stay after every
            // real attack type in the enum.
            CAttackItem.EAttackTypes eType = 
                (CAttackItem.EAttackTypes)m_clRand.Next((int)CAttackItem.EAttackTypes.NONE);
            CAttackItem clPiece = clObjM.GetAttackItem();

            if (null == clPiece)
            {
                return null;
            }

            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));
            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(clAttData.GetSymbolMesh(eType)));
            clPiece.GSymbolObj.SetTexture(0, clAttData.GetSymbolTexture(eType));
            clPiece.SetAttackType(eType);
            clPiece.GSymbolObj.Transform.Copy(clAttData.m_clTransform);

            clPiece.GetBaseTransform().Copy(clData.m_clTransform);

            //Set some rand stuff
            SetRandHex(clPiece);

            return clPiece;
        }

        /// <summary>
        /// Generates a random hex with a fire and burn piece
        /// </summary>
        /// <returns></returns>
        public CBaseHex GenerateRandomFireHex(CObjectManager clObjM)
        {
            CBaseHexData clHexData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CFireItemData clFireData = (CFireItemData)GetDataType(EObjectTypes.FIRE_ITEM);
            CFireItem clPiece = clObjM.GetFireItem();

            if (null == clPiece)
            {
                return null;
            }

            //Do the object setup
            clPiece.GSLinkable = true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clHexData.m_stMeshID));
            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clFireData.m_stMeshID));
            clPiece.GSymbolObj.SetTexture(0, clFireData.m_clTexture);
            clPiece.GSDispPercent = clFireData.m_fDispP;
            // m_clParticlMs is only set through GSParticleManagers, so it must be assigned before
            // fire or bomb items are generated. Fire uses the flame manager, bomb the spark
            // manager.
            clPiece.GSParticleManagerID = m_clParticlMs.GetManagerID(CBaseParticles.EParticleTypes.FlameParticles);
            clPiece.GSBurnTime = clFireData.m_fBurnTime;
            clPiece.GSymbolObj.Transform.Copy(clFireData.m_clTransform);

            clPiece.GetBaseTransform().Copy(clHexData.m_clTransform);

            //Set the pieces outer segments so that it generates randomly
            SetRandHex(clPiece);

            return clPiece;

        }

        /// <summary>
        /// Generates a random hex with an explosion and fuse piece
        /// </summary>
        /// <returns></returns>
        public CBaseHex GenerateRandomBombHex(CObjectManager clObjM)
        {
            CBaseHexData clHexData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CBombItemData clBombData = (CBombItemData)GetDataType(EObjectTypes.BOMB_ITEM);
            CBombItem clPiece = clObjM.GetBombItem();

            if (null == clPiece)
            {
                return null;
            }

            //Do the object setup
            clPiece.GSLinkable=true;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clHexData.m_stMeshID));
            clPiece.GSymbolObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clBombData.m_stMeshID));
            clPiece.GSymbolObj.SetTexture(0, clBombData.m_clTexture);
            clPiece.GSParticleManagerID = m_clParticlMs.GetManagerID(CBaseParticles.EParticleTypes.SparkParticles);
            clPiece.GSDispPercent = clBombData.m_fDispP;
            clPiece.GSDistDraw = clBombData.m_stDistDraw;
            clPiece.GSFuseTime = clBombData.m_fFuseTime;
            clPiece.GSymbolObj.Transform.Copy(clBombData.m_clTransform);

            clPiece.GetBaseTransform().Copy(clHexData.m_clTransform);

            //Set the pieces outer segments so that it generates randomly
            SetRandHex(clPiece);

            return clPiece;
        }

        /// <summary>
        /// Generates an array of random colors without replacement
        /// </summary>
        /// <returns></returns>
        private int[] GenColors()
        {
            // Three colour indexes, each in [0, m_iNumColorsUse). While reuse is allowed they may
            // repeat.
            int[] aColorInds = new int[]
            {
				m_clRand.Next( m_iNumColorsUse ),
				m_clRand.Next( m_iNumColorsUse ),
				m_clRand.Next( m_iNumColorsUse ),
            };
			
            // With one colour or none there is nothing to separate, so repeats stay.
            if( m_bReuseColorAllowed == false && 1 < m_iNumColorsUse)
            {
				if( 2 == m_iNumColorsUse)
				{
					// With two colours, slots 1 and 2 both take whichever colour slot 0 lacks. [1,
					// x, x] becomes [1, 0, 0], so only slot 0 differs.
					aColorInds[1] = ( 1 == aColorInds[0] ) ? 0 : 1; //toggle back and forth
					aColorInds[2] = ( 1 == aColorInds[0] ) ? 0 : 1; //toggle back and forth
				}
				else
				{
					// Steps slot 1 upward with wrap until it differs from slot 0, then slot 2
					// until it differs from both. With three or more colours both loops end. With
					// 4 colours, [2, 2, 2] becomes [2, 3, 0].
					while( aColorInds[ 0 ] == aColorInds[ 1 ] )
					{
						//Ensures that the first two colors are distinct
						if( ++aColorInds[ 1 ] >= m_iNumColorsUse )
						{
							aColorInds[ 1 ] = 0;
						}
					}

					while(  aColorInds[ 0 ] == aColorInds[ 2 ] ||
    						aColorInds[ 1 ] == aColorInds[ 2 ] )
					{
						//Ensures that the third color is disctinct
						if( ++aColorInds[ 2 ] >= m_iNumColorsUse )
						{
							aColorInds[ 2 ] = 0;
						}							
					}
				}				
			}
            return aColorInds;
        }

        /// <summary>
        /// Sets the random hex stuff for each piece
        /// </summary>
        /// <param name="clHexSet"></param>
        private void SetRandHex(CBaseHex clHexSet)
        {
            CBaseHexData clBaseData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);

            // When set, GArraingment holds six picks of 0 to 2, one per segment, each naming one
            // of the three generated colours. {0,0,1,1,2,2} with colours [3,1,4] gives
            // 3,3,1,1,4,4.
            int[] aVarInds = clBaseData.GArraingment;
            int[] aSets = null;

            
            if( null != aVarInds)
            {  
			    //Set them sequentially
			    int[] aOrigColors = GenColors();
			    
			    aSets = new int[]
			    {
					 aOrigColors[ aVarInds[ 0 ] ],
					 aOrigColors[ aVarInds[ 1 ] ],
					 aOrigColors[ aVarInds[ 2 ] ],
					 aOrigColors[ aVarInds[ 3 ] ],
					 aOrigColors[ aVarInds[ 4 ] ],
					 aOrigColors[ aVarInds[ 5 ] ],
			    };
            }
            else
            {
                //Set the arraingment randomly
                int[] aOrigColors = GenColors();
			    
			    aSets = new int[]
			    {
					 -1, -1, -1, -1, -1, -1
                };
                
                // Random layouts: 0 uses each of three colours twice, 1 uses colour 0 twice and
                // colour 1 four times, 2 uses two colours three times each, and 3 puts colour 0 on
                // all six. In layouts 0 to 2, positions come from FirstOpen starting at a random
                // slot from 0 to 4.
                int iArraingment = m_clRand.Next(4);

                if (0 == iArraingment)
                {
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[2];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[2];
                }
                else if (1 == iArraingment)
                {
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                }
                else if (2 == iArraingment)
                {
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[0];
                    aSets[FirstOpen(m_clRand.Next(5), aSets)] = aOrigColors[1];
                }
                else
                {
                    aSets[0] = aOrigColors[0];
                    aSets[1] = aOrigColors[0];
                    aSets[2] = aOrigColors[0];
                    aSets[3] = aOrigColors[0];
                    aSets[4] = aOrigColors[0];
                    aSets[5] = aOrigColors[0];
                }
            }

            // aSets holds indexes into m_aTextures and m_aSegIDs, so those two arrays must stay
            // parallel.
            for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; iIndex++)
            {
                clHexSet.SetSeg(iIndex,
					clBaseData.m_aTextures[aSets[iIndex]],
					clBaseData.m_aSegIDs[aSets[iIndex]]);
            }
        }

        /// <summary>
        /// Returns a blank hexagon made of a blank segment
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateBlankHex(CObjectManager clObjM)
        {
            CBaseHexData clBaseData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);

            CBaseHex clPiece = clObjM.GetGamePiece();

            if (null == clPiece)
            {
                return null;
            }
            
            // A blank hex is unlinkable, and every segment uses the last texture and segment ID,
            // the blank entry.
            clPiece.GSLinkable = false;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clBaseData.m_stMeshID));
            clPiece.GetBaseTransform().Copy(clBaseData.m_clTransform);

            for (int iSeg = 0; iSeg < CHexcentricConstants.C_FULL_AROUND_HEX; ++iSeg)
            {
                clPiece.SetSeg(iSeg, clBaseData.m_aTextures[clBaseData.m_aSegIDs.Length - 1],
                    clBaseData.m_aSegIDs[clBaseData.m_aSegIDs.Length - 1]);
            }

            return clPiece;
        }

        /// <summary>
        /// Generates steel hexes
        /// </summary>
        /// <param name="clObjM"></param>
        /// <returns></returns>
        public CBaseHex GenerateSteelHex(CObjectManager clObjM)
        {
            CBaseHexData clBaseData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CSteelHexData clSteelData = (CSteelHexData)GetDataType(EObjectTypes.STEEL_PIECE);

            // Without stored steel data this returns null, the same as a null from GetSteelHex.
            if (null == clSteelData)
            {
                return null;
            }

            CSteelHex clPiece = clObjM.GetSteelHex();

            if (null == clPiece)
            {
                return null;
            }

            clPiece.GSLinkable = false;
            clPiece.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clBaseData.m_stMeshID));
            for (int iSeg = 0; iSeg < CHexcentricConstants.C_FULL_AROUND_HEX; ++iSeg)
            {
                clPiece.SetSeg(iSeg, clSteelData.m_clTexture, clSteelData.m_iSegID);
            }

            clPiece.GSMeltNeeded = clSteelData.m_iMeltUnits;
            clPiece.GetBaseTransform().Copy(clBaseData.m_clTransform);

            return clPiece;
        }

        /// <summary>
        /// Used to generate a blank piece segment.
        /// </summary>
        /// <param name="clObjM"></param>
        public CPieceSegment GenerateBlankPieceSegment(CObjectManager clObjM)
        {
            CBaseHexData clBaseData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CPieceSegmentData clPieceData = (CPieceSegmentData)GetDataType(EObjectTypes.PIECE_SEGMENT);

            CPieceSegment clPieceSeg = clObjM.GetPieceSegment();

            if (null == clPieceSeg)
            {
                return null;
            }
            
            clPieceSeg.GDisplayObj.SetMesh(clObjM.GSMeshManager.GetMesh(ref clPieceData.m_stMeshID));
            // Uses the last texture, the blank one, as GenerateBlankHex does.
            clPieceSeg.SetTexture(clBaseData.m_aTextures[clBaseData.m_aTextures.Length - 1]);
            clPieceSeg.GDisplayObj.Transform.Copy(clPieceData.m_clTransform);

            return clPieceSeg;
        }

        /// <summary>
        /// Generates a new hex with a specific segment value
        /// </summary>
        /// <param name="iSegVal"></param>
        public CBaseHex GenerateWithSegVal(EObjectTypes eObjType, int iSegVal, CObjectManager clObjM)
        {            
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CBaseHex clHex = null;

            // NONE returns null. STEEL_PIECE returns at once and keeps its steel segments. Any
            // other unlisted type throws.
            if (EObjectTypes.ACID_ITEM == eObjType)
            {
                clHex = GenerateRandomAcidHex(clObjM);
            }
            else if (EObjectTypes.BOMB_ITEM == eObjType)
            {                
                clHex = GenerateRandomBombHex(clObjM);
            }
            else if (EObjectTypes.FIRE_ITEM == eObjType)
            {
                clHex = GenerateRandomFireHex(clObjM);
            }
            else if (EObjectTypes.GAME_PIECE == eObjType)
            {
                clHex = GenerateRandomHex(clObjM);
            }
            else if (EObjectTypes.MAGIC_PIECE == eObjType)
            {
                clHex = GenerateMagicPiece(clObjM);
            }
            else if (EObjectTypes.MYSTERY_PIECE == eObjType)
            {
                clHex = GenerateRandomMysteryPiece(clObjM);
            }
            else if (EObjectTypes.LINK_REQ_PIECE == eObjType)
            {
                clHex = GenerateRandomLinkReqPiece(clObjM);
            }
            else if (EObjectTypes.STEEL_PIECE == eObjType)
            {
                clHex = GenerateSteelHex(clObjM);
                return clHex;
            }
            else
            {
                if (EObjectTypes.NONE == eObjType)
                {
                    return null;
                }
                else
                {
                    throw new Exception("Type not handled. " + eObjType.ToString());
                }    
            }

            if (null == clHex)
            {
                return null;
            }

            //Now lets se the segments
            for (int iSeg = 0; iSeg < clData.m_aSegIDs.Length - 1; ++iSeg)
            {
                // Only linkable colours are searched, and the last blank entry is skipped. A value
                // not among them throws.
                if (clData.m_aSegIDs[iSeg] == iSegVal)
                {
                    for (int iIndex = 0; iIndex < CHexcentricConstants.C_FULL_AROUND_HEX; iIndex++)
                    {
                        clHex.SetSeg(iIndex, clData.m_aTextures[iSeg], clData.m_aSegIDs[iSeg]);
                    }
                    // Segments are set first so that a mystery piece hides them afterwards.
                    HideMystery(clHex);
                    
                    return clHex;
                }
            }
            
            throw new Exception("Segment value " + iSegVal.ToString() + " not handled.");
        }

        /// <summary>
        /// Generates a new hexagon with the specified segment values,
        /// and specified game object typing.
        /// </summary>
        /// <param name="aSegVal"></param>
        /// <returns></returns>
        public CBaseHex GenerateWithSegVal(EObjectTypes eObjType, int[] aSegVal, CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            CBaseHex clHex = null;

            if (EObjectTypes.ACID_ITEM == eObjType)
            {
                clHex = GenerateRandomAcidHex(clObjM);
            }
            else if (EObjectTypes.BOMB_ITEM == eObjType)
            {                
                clHex = GenerateRandomBombHex(clObjM);
            }
            else if (EObjectTypes.FIRE_ITEM == eObjType)
            {
                clHex = GenerateRandomFireHex(clObjM);
            }
            else if (EObjectTypes.GAME_PIECE == eObjType)
            {
                clHex = GenerateRandomHex(clObjM);
            }
            else if (EObjectTypes.MAGIC_PIECE == eObjType)
            {
                clHex = GenerateMagicPiece(clObjM);
            }
            else if (EObjectTypes.MYSTERY_PIECE == eObjType)
            {
                clHex = GenerateRandomMysteryPiece(clObjM);
            }
            else if (EObjectTypes.LINK_REQ_PIECE == eObjType)
            {
                clHex = GenerateRandomLinkReqPiece(clObjM);
            }
            else if (EObjectTypes.STEEL_PIECE == eObjType)
            {
                clHex = GenerateSteelHex(clObjM);
                return clHex;
            }
            else
            {
                if (EObjectTypes.NONE == eObjType)
                {
                    return null;
                }
                else
                {
                    throw new Exception("Type not handled. " + eObjType.ToString());
                }    
            }

            if (null == clHex)
            {
                return null;
            }

            //Now lets se the segments
            for (int iSeg = 0; iSeg < CHexcentricConstants.C_FULL_AROUND_HEX; ++iSeg)
            {
                // aSegVal needs at least C_FULL_AROUND_HEX entries, one per segment. The texture
                // is found from the value through GetIndForSegVal.
                clHex.SetSeg(iSeg, clData.m_aTextures[clData.GetIndForSegVal(aSegVal[iSeg])], aSegVal[iSeg]);
            }
            HideMystery(clHex);

            return clHex;
        }

        /// <summary>
        /// A mystery piece whose colours were just set: keep them for Reveal and show the mystery texture.
        /// </summary>
        private void HideMystery(CBaseHex clHex)
        {
            // Only mystery pieces change, and other types pass through untouched. The
            // MYSTERY_PIECE data must be stored.
            if (EObjectTypes.MYSTERY_PIECE == clHex.Type)
            {
                ((CMysteryPiece)clHex).SetAsMystery(((CMysteryPieceData)GetDataType(EObjectTypes.MYSTERY_PIECE)).m_clTexture);
            }
        }

        /// <summary>
        /// Generate a hex of a specific set of colors that would mean
        /// to feature as many outer segments of specific colors.
        /// 
        /// Not implemented
        /// </summary>
        /// <param name="aSegColors"></param>
        /// <returns></returns>
        CBaseHex GenerateSpecificHex(CTexture[] aSegColors, CObjectManager clObjM)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
           
            CBaseHex clHex = clObjM.GetGamePiece();

            if (null == clHex)
            {
                return null;
            }

            clHex.GSLinkable = true;
            clHex.m_clDisp.SetMesh(clObjM.GSMeshManager.GetMesh(ref clData.m_stMeshID));


            return clHex;
        }

        #region Public Helper Methods
        /// <summary>
        /// Gets the texture from the segment's value
        /// </summary>
        /// <param name="iSegVal"></param>
        /// <returns></returns>
        public CTexture GetSegTexture(int iSegVal)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            // Searches every ID, the blank included. An unknown value gives null.
            for (int iIndex = 0; iIndex < clData.m_aSegIDs.Length; iIndex++)
            {
                if (iSegVal == clData.m_aSegIDs[iIndex])
                {
                    return clData.m_aTextures[iIndex];
                }
            }

            return null;
        }


        /// <summary>
        /// Used to get a random segment value and a texture.
        /// </summary>
        /// <param name="oSegVal"></param>
        /// <param name="oSegTex"></param>
        public void GetRandLinkableSegTypeVals(out int oSegVal, out CTexture oSegTex)
        {
            CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
            // Only the first m_iNumColorsUse entries can be picked, so the blank is never
            // returned.
            int iRand = m_clRand.Next(m_iNumColorsUse);

            oSegVal = clData.m_aSegIDs[iRand];
            oSegTex = clData.m_aTextures[iRand];
        }
        #endregion

        
        #region Public get/set methods
        public CParticleManagers GSParticleManagers
        {
            set
            {
                m_clParticlMs = value;
            }
        }

        public int[] GLinkableSegValues
        {
            get
            {
                CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
                // Lists all segment IDs but the last, regardless of SNumColorsToUse. Five IDs give
                // four values.
                int[] aSegValues = new int[clData.m_aSegIDs.Length - 1];
                for(int iIndex = 0; iIndex < aSegValues.Length; iIndex++)
                {
                    aSegValues[iIndex] = clData.m_aSegIDs[iIndex];
                }

                return aSegValues;
            }
        }

        public int GRandomColorVal
        {
            get
            {
                CBaseHexData clData = (CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE);
                return clData.m_aSegIDs[m_clRand.Next(m_iNumColorsUse)];
            }
        }

        public bool SReuseColorAllowed
        {
            set
            {
                m_bReuseColorAllowed = value;
            }
        }

        public int SRandSeed
        {
            set
            {
                // A new generator from the seed makes later picks repeat for the same seed and the
                // same order of calls.
                m_clRand = new Random(value);
            }
        }

        public int SNumColorsToUse
        {
            set
            {
                // -1, or more than the linkable count, means all linkable colours, so with five
                // IDs a value of 9 becomes 4. Other values, including 0, are kept as given, and a
                // negative one makes Random.Next throw later. GAME_PIECE data must be stored
                // before this is set.
                if(-1 == value || 
                    value > ((CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE)).m_aSegIDs.Length - 1)
                {
                    m_iNumColorsUse = ((CBaseHexData)GetDataType(EObjectTypes.GAME_PIECE)).m_aSegIDs.Length - 1;
                }
                else
                {
                    m_iNumColorsUse = value;
                }
            }
        }
        #endregion
    }
}
