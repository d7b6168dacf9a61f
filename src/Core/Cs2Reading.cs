/*
 * Holds a reading: sensitivity, yaw (default 0.022), source path and save time.
 */
using System;
using System.IO;

namespace SensiSync.Core
{
    internal sealed class Cs2Reading
    {
        public double Sensitivity { get; set; }
        public double Yaw { get; set; } = 0.022;
        public string Path { get; set; }
        public DateTime SavedAt { get; set; }
    }
}
