/*
 * Holds one release entry: a version string, a release date and feature text.
 */
using System;

namespace TalsaRo.Core.NavigationEntities
{
    public class VersionHistoryRecord
    {
        public string Version { get; set; }
        public DateTime ReleaseDate { get; set; }
        public string Features { get; set; }
    }
}
