/*
 * Carries the image and data capture profiles for a capture request. The constructor replaces null
 * lists with empty ones, so handlers can always enumerate both properties.
 */
using System;
using System.Collections.Generic;
using CaldaVel.MiteTia.Common;

namespace CaldaVel.MiteTia.Platform.Engine
{
    /// <summary>
    /// Event arguments for EngineAdapter.ImageCapture event
    /// </summary>
    public class RequestCapturesEventArgs : EventArgs
    {
        public RequestCapturesEventArgs(
            IList<DocumentCaptureProfile> imageCaptures, 
            IList<DataCaptureProfile> dataCaptures)
        {
            ImageCaptures = imageCaptures ?? new List<DocumentCaptureProfile>();
            DataCaptures = dataCaptures ?? new List<DataCaptureProfile>();
        }
                
        public IList<DocumentCaptureProfile> ImageCaptures{ get; private set; }
        public IList<DataCaptureProfile> DataCaptures { get; private set; }
    }
}
