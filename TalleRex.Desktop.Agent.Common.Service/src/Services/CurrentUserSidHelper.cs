/*
 * Finds the Windows session of the interactive user and returns that user's security identifier as
 * text. It scans the terminal-services sessions for the first active one, falls back to the
 * console session, takes that session's user token, reads the TokenUser information from it and
 * converts the embedded SID to a string. A failed step returns null, and one finally block
 * releases the native buffers and handles acquired up to that point.
 */
using System;
using System.Runtime.InteropServices;
using static TalleRex.Desktop.Agent.Common.Service.Services.ProcessStarter;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public static class CurrentUserSidHelper
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool GetTokenInformation(
            IntPtr TokenHandle,
            TOKEN_INFORMATION_CLASS TokenInformationClass,
            IntPtr TokenInformation,
            int TokenInformationLength,
            out int ReturnLength);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool ConvertSidToStringSid(
            IntPtr Sid,
            out IntPtr StringSid);

        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(
            IntPtr hMem);

        /// <summary>
        /// Only TokenUser (1) from the Win32 TOKEN_INFORMATION_CLASS enumeration is declared,
        /// because it is the only class queried here.
        /// </summary>
        private enum TOKEN_INFORMATION_CLASS
        {
            TokenUser = 1,
        }

        /// <summary>
        /// Mirrors the Win32 SID_AND_ATTRIBUTES layout; Sid points into the buffer that
        /// GetTokenInformation filled, so it is valid only until dataPointer is freed.
        /// </summary>
        private struct SID_AND_ATTRIBUTES
        {
            public IntPtr Sid;
            public uint Attributes;
        }
        private struct TOKEN_USER
        {
            public SID_AND_ATTRIBUTES User;
        }

        /// <summary>
        /// Use this method to determine the SID of the current interactive user
        /// </summary>
        public static string GetActiveLoggedOnUserSid()
        {
            IntPtr userToken = IntPtr.Zero;
            IntPtr dataPointer = IntPtr.Zero;
            IntPtr sidPointer = IntPtr.Zero;
            try
            {
                IntPtr server = IntPtr.Zero;
                IntPtr ppSessionInfo = IntPtr.Zero;

                Int32 count = 0;
                Int32 sessionId = -1;
                // Enumerates sessions on the local server with reserved 0 and version 1; the loop
                // walks the returned array by struct size and stops at the first session in the
                // WTSActive state.
                if ( WTSEnumerateSessions( server, 0, 1, ref ppSessionInfo, ref count ) != 0 && count > 0 )
                {
                    var dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                    // The address is advanced as a 64-bit integer, so stepping by dataSize works
                    // in both 32-bit and 64-bit processes.
                    var current = (Int64)ppSessionInfo;
                    for(int i = 0; i < count; i++)
                    {
                        WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((IntPtr)current, typeof(WTS_SESSION_INFO));
                        if (si.State == WTS_CONNECTSTATE_CLASS.WTSActive)
                        {
                            sessionId = si.SessionID;
                            break;
                        }
                        current += dataSize;
                    }

                    WTSFreeMemory(ppSessionInfo);
                }

                if (sessionId == -1)
                {
                    // With no active session found, the console session is used; when none exists
                    // the call reports 0xFFFFFFFF, which the cast turns into -1 and the next check
                    // rejects.
                    sessionId = (int)WTSGetActiveConsoleSessionId();
                }

                if ( sessionId < 0 )
                    return null;


                // return of false indicates failure
                if ( !WTSQueryUserToken( sessionId, out userToken ) )
                    return null;

                // obtain the length of the SID in the token
                GetTokenInformation( userToken, TOKEN_INFORMATION_CLASS.TokenUser, IntPtr.Zero, 0, out int dwSidLength );

                // The first call passes a zero-length buffer only to learn the required size; it
                // is expected to fail, so its result is ignored and only the reported length is
                // checked.
                if ( dwSidLength <= 0 )
                    return null;

                dataPointer = Marshal.AllocHGlobal( dwSidLength ); ;

                // obtain the SID in the token
                if ( !GetTokenInformation( userToken, TOKEN_INFORMATION_CLASS.TokenUser, dataPointer, dwSidLength, out dwSidLength ) )
                    return null;

                // TOKEN_USER sits at the start of the buffer, and the SID data it points to
                // follows it in the same buffer.
                var tokenUser = (TOKEN_USER)Marshal.PtrToStructure(dataPointer, typeof(TOKEN_USER));

                if ( tokenUser.User.Sid == IntPtr.Zero )
                    return null;

                // convert the SID to its string form
                if ( !ConvertSidToStringSid( tokenUser.User.Sid, out sidPointer ) || sidPointer == IntPtr.Zero )
                    return null;

                // The text is copied into a managed string before the finally block frees the
                // native string with LocalFree.
                return Marshal.PtrToStringAuto( sidPointer );
            }
            finally
            {
                // Each resource is freed only if it was acquired, so an early return at any step
                // releases whatever had been obtained up to that point.
                if ( sidPointer != IntPtr.Zero )
                    LocalFree( sidPointer );

                if ( dataPointer != IntPtr.Zero )
                    Marshal.FreeHGlobal( dataPointer );

                if ( userToken != IntPtr.Zero )
                    CloseHandle( userToken );
            }
        }
    }
}
