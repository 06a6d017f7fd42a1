/*
 * Base class for setting up a game mode. It holds the managers a mode shares (textures, meshes,
 * sound device, piece generator, particles, level tracker, app values) and provides protected
 * loaders that build skyboxes, win/lose and stats displays, sounds, scoring and the spawn light
 * from setup text files. Subclasses do the loading, rendering, updating and Direct3D device
 * handling, and hand back the running game through GetGame. The loaders use m_clTexM and
 * m_clMeshM, and some also use m_clModePath, so those must be set before any loader runs.
 */
using System;
using System.IO;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Globalization;

namespace Hexcentric
{
    public abstract class  CBaseSetupRunMode
    {
        /// <summary>
        /// Folder prefix for the mode's setup files. LoadBoardSoundM appends the file name directly
        /// and LoadScoreObj appends "/ScoreDataSetup.txt", so it stays null until GSModePath is
        /// set.
        /// </summary>
        protected string m_clModePath                  = null;
        protected CStatsDisplayManager m_clStats       = null;

        protected CParticleManagers m_clParticleMs     = null;
        protected CScoreModeData m_clModeData          = null;
        protected CObjectManager m_clObjM              = null;
        
        protected CTextureManager m_clTexM             = null;
        protected CMeshManager m_clMeshM               = null;
        
        protected CPieceGenerator m_clPieceGen         = null;
        protected CSoundDeviceManager m_clSoundDeviceM = null;

        protected CTrackLevels m_clLevelTracker = null;
        protected MiscAppObjs.CAppValues m_clAppVals = null;

        protected System.Drawing.Size m_stSize;
        protected bool m_bUseMoveArrows;
        protected float m_fDifficultyScale;
        

        public CBaseSetupRunMode()
        {
            // Defaults to 1; in this class only GSDifficultyScale changes it.
            m_fDifficultyScale = 1.0f;
        }

        /// <summary>
        /// Returns the CRunGame that plays this mode once it has been loaded.
        /// </summary>
        public abstract CRunGame GetGame();

        /// <summary>
        /// Does nothing by default, so modes that draw sprites must override it to keep the
        /// manager.
        /// </summary>
        public virtual void SetSpriteM(CSpriteManager clSpriteM)
        {}
        
        public abstract void LoadMode(Microsoft.DirectX.Direct3D.Device clD3D);
        public abstract void RenderMode(Microsoft.DirectX.Direct3D.Device clD3D);
        public abstract void UpdateMode
                    (Microsoft.DirectX.Direct3D.Device clD3D,
                     System.Drawing.Size stSize);
        public abstract void SetInputObj(CSetInputObj clSetInput);
        /// <summary>
        /// Together with DeviceLost and DeviceDestroyed, this follows the Direct3D device
        /// lifecycle: resources are released on loss and rebuilt here with the new back-buffer
        /// size.
        /// </summary>
        public abstract void DeviceReset
            (Microsoft.DirectX.Direct3D.Device clD3D, 
                    System.Drawing.Size stSize);
        public abstract void DeviceLost();
        public abstract void DeviceDestroyed();
        public abstract void RestartMode();

        public abstract void SwitchPauseMode();

        protected CSkybox LoadSkybox(string clPath,
                                 Microsoft.DirectX.Direct3D.Device clD3D)
        {
            try
            {
                // The reader is opened only so that a missing or unreadable file throws here; its
                // contents are never read, because CSkybox.LoadSkybox gets the path. Any
                // exception, including one from LoadSkybox, returns null, so callers must allow
                // for having no skybox.
                using (StreamReader clData = new StreamReader(clPath))
                {
                    CSkybox clSkybox = new CSkybox();
                    clSkybox.LoadSkybox(clPath, clD3D, m_clMeshM, m_clTexM);
                    return clSkybox;
                }
            }
            catch
            {return null;}
        }

        protected CWinLoseDisplay LoadWinLose
                  (string clPath, Device clD3D)
        {
            CWinLoseDisplay clWin = new CWinLoseDisplay();
            clWin.Load(clPath, m_clTexM, clD3D);
            return clWin;
        }

        protected Hexcentric.Stats.CLevelDesc LoadLevelDesc
                    (string clFontPath, string clDescPath, 
                                   int iLevNum, Device clD3D)
        {
            Stats.CLevelDesc clDesc = new Hexcentric.Stats.CLevelDesc();
            // clDescPath is joined directly to the file name, so it must already end with a
            // separator.
            StreamReader clData = new StreamReader(clDescPath +
                                "LevelDescription.txt");
            clDesc.LoadFromFile(clFontPath, clData, clD3D, 
                                        m_clTexM, iLevNum);
            clData.Close();
            return clDesc;
        }

        protected CBoardSounds LoadBoardSoundM
            (string clFile, CSoundDeviceManager clSoundDeviceM,
                                out CSoundManager oSoundM)
        {
            CSoundManager clSoundM = new CSoundManager();
            // Sound files resolve under "Sounds/". The manager is passed out so the caller keeps
            // it alongside the board sounds that use it.
            clSoundM.GSFilePath = "Sounds/";
            clSoundM.SSoundDeviceManager = clSoundDeviceM;

            CBoardSounds clBoardSnd = new CBoardSounds();
            // No separator is added, so clFile must carry any leading slash that m_clModePath
            // lacks.
            clBoardSnd.LoadSounds(m_clModePath + clFile, clSoundM);

            oSoundM = clSoundM;
            return clBoardSnd;
        }

        //path is the path of the stats setup data file
        protected void LoadStatsDisplayM
                    (Microsoft.DirectX.Direct3D.Device clD3D, string clPath)
        {
            //allocate the display extension
            m_clStats = new CStatsDisplayManager();
            m_clStats.LoadStatsSetup(clPath, m_clMeshM, m_clTexM, clD3D);
        }

        protected CScoreObj LoadScoreObj()
        {
            using (StreamReader clStrm = new StreamReader(m_clModePath + "/ScoreDataSetup.txt"))
            {
                CScoreObj clScoreObj = new CScoreObj();
                CScoreVals clScoreVals = new CScoreVals();
            
                string[] aData;

                // Each line reads "Name x value [value]". The token at index 1 is skipped and the
                // value comes from index 2. For example, "Link = 10" sets m_iLink to 10. Any other
                // first token throws, and so does a blank line, because its first token is an
                // empty string.
                string clLine = clStrm.ReadLine();
                while(null != clLine)
                {
                    aData = clLine.Split(new char[]{' '});
                    if("BurnMulti" ==  aData[0])
                        clScoreVals.m_iBurnVal = 
                            System.Convert.ToInt32(aData[2]);
                    else if("Link" == aData[0])
                        clScoreVals.m_iLink = 
                            System.Convert.ToInt32(aData[2]);
                    else if("BombVal" == aData[0])
                        clScoreVals.m_iBombVal = 
                            System.Convert.ToInt32(aData[2]);
                    else if("SteelVal" == aData[0])
                        clScoreVals.m_iSteelPieceVal = 
                            System.Convert.ToInt32(aData[2]);
                    else if("BaseLinkMulti" == aData[0])
                    {
                        clScoreObj.m_iBaseLinkSize = int.Parse(aData[2]);
                        // The float is parsed with the invariant culture, so "1.5" reads as one
                        // and a half on any locale.
                        clScoreObj.m_fMultiPerPieceOverBase = float.Parse(aData[3], CultureInfo.InvariantCulture);
                    }
                    else
                        throw 
                            new Exception("Type not handled, did you mistype " +
                                                                aData[0]);

                    clLine = clStrm.ReadLine();
                }

                //store the score
                clScoreObj.GSEventMultipliers = clScoreVals;

                return clScoreObj;
            }
        }

        // Board rotation per ROTATE_BOARD_* input: yaw (X) for left/right, pitch (Y) for up/down, 5 degrees a step.
        protected SInputSetupVals LoadInputVals()
        {
            SInputSetupVals stVals = new SInputSetupVals();
            stVals.stLRWorldRotS = new Vector3((float)Math.PI / 36.0f, 0.0f, 0.0f);
            stVals.stUDWorldRotS = new Vector3(0.0f, (float)Math.PI / 36.0f, 0.0f);
            return stVals;
        }

        public string GSModePath
        {
            // Returns a copy of the path. If the path was never set, calling Clone on null throws.
            get{return (string)m_clModePath.Clone();}
            set{m_clModePath = value;}
        }

        public CSoundDeviceManager SSoundDeviceManager
        {
            set{m_clSoundDeviceM = value;}
        }

        protected CLightPiller LoadSpawnLight(string clPath, Device clD3D)
        {
            // The file's first line is the mesh name and the second is the texture name.
            // LoadStandardTransform then consumes the rest of the reader, so this line order is
            // required.
            using (StreamReader clData = new StreamReader(clPath + "/SpawnLightData.txt"))
            {
                CLightPiller clPile = new CLightPiller();

                string clMesh = clData.ReadLine();
                string clTexName = clData.ReadLine();

                CDisplayObj clDisp = new CDisplayObj();
                SMeshID sMesh;
                m_clMeshM.GetMeshID(clMesh, out sMesh);
                clDisp.SetMesh(m_clMeshM.GetMesh(ref sMesh));

                clPile.m_clDisp = clDisp;

                clDisp.Transform = 
                    CLoadSetupData.LoadStandardTransform(clData);

                // The texture is registered with the manager before GetTexture looks it up by the
                // same name.
                m_clTexM.AddTexture(clTexName, clD3D, false);
                clDisp.SetTexture(0, m_clTexM.GetTexture(clTexName));

                clPile.GSTimeWait = new CTimeWait();
                return clPile;
            }
        }

        protected Hexcentric.Board.CShowCanMove LoadShowCanMove( Device clD3D)
        {
            Hexcentric.Board.CShowCanMove clCanMove = 
                new Hexcentric.Board.CShowCanMove();

        // The arrow texture is added under a fixed name and then fetched by that same name.
        m_clTexM.AddTexture("MovementArrow.bmp", clD3D, false);

            clCanMove.GSDispTex = m_clTexM.GetTexture("MovementArrow.bmp"); 

            return clCanMove;
        }

        // The level's particle systems; the piece generator hands their IDs to fire and bomb items.
        protected void SetupParticleM(Device clD3D)
        {
            // m_clModeData and m_clPieceGen must both be set first, or these lines throw.
            m_clParticleMs = new CParticleManagers(m_clModeData.m_clParticleMData);
            m_clPieceGen.GSParticleManagers = m_clParticleMs;
        }

        public CTrackLevels SLevelTracker
        {
            set{m_clLevelTracker = value;}
        }

        public float GSDifficultyScale
        {
            // A plain stored value; this class does no clamping or range check.
            get{return m_fDifficultyScale;}
            set{m_fDifficultyScale = value;}
        }

        public CTextureManager GTextureManager
        {get{return m_clTexM;}}

        public MiscAppObjs.CAppValues GSAppVals
        {
            get{return m_clAppVals;}
            set{m_clAppVals = value;}
        }

        /// <summary>
        /// Write-only and abstract, so each mode decides how to use the move-arrow setting.
        /// </summary>
        public abstract bool SUseMoveArrows
        {
            set;
        }
 }
}
