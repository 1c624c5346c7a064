/*
 * One row parsed from the winget upgrade table: display name, package id, installed version and
 * available version.
 */
using System;

namespace TalleRex.Desktop.Agent.ApplicationsUpdater
{
    internal class Software
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string AvailableVersion { get; set; }
    }
}
