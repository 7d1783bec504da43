/*
 * Keeps an in-memory registry of camera objects keyed by index, with lookup by location string or
 * by index. AddCam rebuilds an entry when a known location comes back with a different index.
 */
namespace CaldaVel.MiteTia.Devices2.SnapShell
{
    using System.Collections.Generic;

    class SnapShellCatalog : ISnapShellCatalog
    {
        /// <summary>
        /// Returns the existing camera when both location and index match; otherwise it drops the
        /// old entry and builds a fresh one. Example: a location held at index 2, then AddCam(same
        /// location, 5), removes key 2 and stores the new object under its CamIdx.
        /// </summary>
        public ISnapShellFxCam AddCam(string location, int snapSrvIdx)
        {
            ISnapShellFxCam camByIdx = this.GetCamByLocation(location);
            if (camByIdx != null)
            {
                if (snapSrvIdx != camByIdx.CamIdx)
                {
                    CaldaVel.Common.Log.Debug("SnapShell: re-assign index for the existing camera, device name = {0}, old idx: {1}, new idx: {2}", new object[] { location, camByIdx.CamIdx, snapSrvIdx });
                    if (!this.RemoveCameraByIdx(camByIdx.CamIdx))
                    {
                        CaldaVel.Common.Log.Debug("SnapShell: RemoveCameraByIdx failed", new object[0]);
                    }
                }
                else
                {
                    return camByIdx;
                }
            }
            camByIdx = SnapShellFactory.Instance.MakeSnapShellFxCam(location, snapSrvIdx);
            // The indexer replaces any entry already under that key, even one with a different
            // location.
            this.m_CamDic[camByIdx.CamIdx] = camByIdx;
            return camByIdx;
        }

        public ISnapShellFxCam GetCamByLocation(string location)
        {
            // A linear scan where the first camera with an equal location string wins; null is
            // returned when none matches.
            foreach (ISnapShellFxCam camera in this.m_CamDic.Values)
            {
                if (location == camera.Location)
                {
                    return camera;
                }
            }
            return null;
        }

        public ISnapShellFxCam GetCamByIdx(int idx)
        {
            ISnapShellFxCam camera = null;
            if (this.m_CamDic.TryGetValue(idx, out camera))
            {
                return camera;
            }
            return null;
        }

        public bool RemoveCameraByIdx(int idx)
        {
            return this.m_CamDic.Remove(idx);
        }

        public int Count()
        {
            return this.m_CamDic.Count;
        }

        private Dictionary<int, ISnapShellFxCam> m_CamDic = new Dictionary<int, ISnapShellFxCam>();
    }
}
