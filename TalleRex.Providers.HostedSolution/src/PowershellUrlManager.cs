/*
 * Holds a fixed list of PowerShell URLs and a cursor that advances through them and wraps around.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Providers.HostedSolution
{
    public class PowershellUrlManager
    {
        private readonly List<string> _urls;
        private int _currentIndex;

        public PowershellUrlManager(string powershellUrls)
        {
            // Example: "a;;b;" yields ["a","b"]; SetNextUrl moves index 0 to 1, then back to 0.
            _urls = powershellUrls.Split(new[] {";"},StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public string GetCurrentPowershell()
        {
            if (_urls.Count == 0)
            {
                throw new Exception("Exchange Server Provider does not have PowerShell Url");
            }
            return _urls[_currentIndex];
        }

        public void SetNextUrl()
        {
            if (IsLastUrl())
            {
                _currentIndex = 0;
            }
            else
                _currentIndex++;
        }

        public bool IsLastUrl()
        {
            // With an empty list, 0 >= -1 is true, so the cursor stays at 0.
            return _currentIndex >= _urls.Count - 1;
        }
        
    }
}
