/*
 * Coordinates the camera server. It launches the server, enumerates cameras over the management
 * command channel, assigns one camera per Open call and records it in a catalog. On Close it
 * unassigns the camera and stops the server once the catalog is empty. CamLink and CamMngCmd must
 * be set through their properties before Open or Close is called. A process-wide instance is
 * created through the factory on first access to Instance.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    using System;

    class SnapShellCtl : ISnapShellCtl
    {
        private ISnapShellLink m_CamLink;
        private ISnapShellMngCmd m_CamMngCmd;
        protected static ISnapShellCtl m_Ctl;
        protected static ISnapShellSysHelpers m_SysHlpr = SnapShellFactory.Instance.MakeSnapShellSysHelpers();
        private ISnapShellCatalog m_Catalog = SnapShellFactory.Instance.MakeSnapShellCatalog();

        /// <summary>
        /// Polls the enumeration up to 8 times, pausing between tries, and stops early once any
        /// camera is reported. The last reply is returned even if it still shows no cameras.
        /// </summary>
        protected CmdRspEnumCam WaitRsp()
        {
            int magAttempts = 0;
            CmdRspEnumCam camChecking = null;
            do
            {
                camChecking = this.m_CamMngCmd.EnumCam();
                if (camChecking.TotalCam != 0)
                {
                    break;
                }
                magAttempts++;
                m_SysHlpr.Sleep(0x44c);
            }
            while (magAttempts < 8);
            return camChecking;
        }

        public static ISnapShellCtl Instance
        {
            get
            {
                if (m_Ctl == null)
                {
                    m_Ctl = SnapShellFactory.Instance.MakeSnapShellCtl();
                }
                return m_Ctl;
            }
        }

        public ISnapShellLink CamLink
        {
            get
            {
                return this.m_CamLink;
            }
            set
            {
                this.m_CamLink = value;
            }
        }

        public ISnapShellMngCmd CamMngCmd
        {
            get
            {
                return this.m_CamMngCmd;
            }
            set
            {
                this.m_CamMngCmd = value;
            }
        }

        /// <summary>
        /// Counts catalog entries, that is, cameras opened and not yet closed.
        /// </summary>
        public int NumRegCams
        {
            get
            {
                return this.m_Catalog.Count();
            }
        }

        public SnapShellCtl()
        {
        }

        public ISnapShellFxCam Open(string deviceName, ISnapShellReaderSettings settings)
        {
            ISnapShellFxCam cam = null;
            int magLaunch = this.m_CamLink.LaunchSnapServer(settings.SnapServerDir);
            // Launch results 0 and 1 are accepted; anything else returns null without touching the
            // catalog.
            if ((magLaunch != 1) && (magLaunch != 0))
            {
                return cam;
            }
            this.m_CamMngCmd.SetupMmfSupport();
            CmdRspEnumCam enumRsp = this.WaitRsp();
            // Takes the first usable camera: either an unassigned one that accepts assignment, or
            // an already assigned one, which is reused from the catalog or re-added under
            // deviceName. A failed assignment moves on to the next camera, and finding no camera
            // yields null.
            for (int i = 0; i < enumRsp.TotalCam; i++)
            {
                int idxFound = enumRsp.m_CamDescriptionArray[i].camIndex;
                if (this.m_CamMngCmd.IsCamAssigned(idxFound) == 0)
                {
                    if (this.m_CamMngCmd.AssignCam(idxFound, true) == 1)
                    {
                        CaldaVel.Common.Log.Debug("SnapShell: register camera {0}", new object[] { idxFound });
                        cam = this.m_Catalog.AddCam(deviceName, idxFound);
                        break;
                    }
                    CaldaVel.Common.Log.Warning("SnapShell: failed to assign camera {0}", new object[] { idxFound });
                    continue;
                }
                CaldaVel.Common.Log.Debug("SnapShell: camera {0} already assigned", new object[] { idxFound });
                cam = this.m_Catalog.GetCamByIdx(idxFound);
                if (cam != null)
                {
                    CaldaVel.Common.Log.Debug("SnapShell: re-use the registered camera {0}", new object[] { idxFound });
                    break;
                }
                cam = this.m_Catalog.AddCam(deviceName, idxFound);
                CaldaVel.Common.Log.Debug("SnapShell: re-register the camera {0}", new object[] { idxFound });
                break;
            }
            return cam;
        }

        public int Close(ISnapShellFxCam cam)
        {
            int error = 0;
            if (cam != null)
            {
                cam.Close();
                this.m_Catalog.RemoveCameraByIdx(cam.CamIdx);
                // The unassign is checked by querying again, and a result of 1 is only logged.
                this.m_CamMngCmd.AssignCam(cam.CamIdx, false);
                if (this.m_CamMngCmd.IsCamAssigned(cam.CamIdx) == 1)
                {
                    CaldaVel.Common.Log.Debug("SnapShell: Ctl UnAssign camera failed during Close", new object[0]);
                }
            }
            else
            {
                CaldaVel.Common.Log.Debug("SnapShell: Ctl Close is called for a non-existing camera", new object[0]);
                // A null camera gives -9, but the empty-catalog check below still runs.
                error = -9;
            }
            // The server is stopped only when no registered cameras remain.
            if (this.m_Catalog.Count() == 0)
            {
                this.m_CamLink.StopSnapServer(this.m_CamMngCmd);
            }
            return error;
        }

        public ISnapShellFxCam GetCamByLocation(string location)
        {
            return this.m_Catalog.GetCamByLocation(location);
        }
    }
}
