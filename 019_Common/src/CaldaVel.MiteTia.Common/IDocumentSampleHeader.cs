/*
 * Descriptive header of a sample: source, name, reader, document type, timestamp, and descriptions
 * of its binaries and images.
 */
using System;
using System.Collections.Generic;

namespace CaldaVel.MiteTia.Common
{
    public interface IDocumentSampleHeader
    {
        string Source { get; }

        string SampleName { get; }

        string DocumentReader { get; }

        string DocumentType { get; }

        DateTime Timestamp { get; }

        ICollection<BinaryDescription> BinaryDescriptions { get; }

        ICollection<ImageDescription> ImageDescriptions { get; }
    }
}
