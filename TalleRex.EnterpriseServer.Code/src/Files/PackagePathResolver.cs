using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.Files
{
    /// <summary>
    /// Canonical resolver of hosting package paths onto Windows-style roots.
    /// Centralizes path containment, backslash normalization and traversal rejection.
    /// </summary>
    public static class PackagePathResolver
    {
        /// <summary>
        /// Every rejection uses this one message, so callers cannot tell which rule a path broke.
        /// </summary>
        public const string AccessDeniedMessage = "Access to the path is denied.";

        // A rooted drive path such as C:\... or C:/... - not a package-relative path.
        private static readonly Regex DriveAbsolute = new Regex(
            @"^[A-Za-z]:[\\/]", RegexOptions.Compiled);

        // Reserved DOS device names; segments carrying them are rejected outright.
        private static readonly Regex ReservedDeviceName = new Regex(
            @"^(CON|PRN|AUX|NUL|COM[0-9]|LPT[0-9]|CONIN\$|CONOUT\$)(\..*)?$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Separators and ':' are not listed here; separators split segments and IsPlainPart
        /// rejects colons on their own.
        /// </summary>
        private static readonly char[] InvalidNameChars = new[] { '<', '>', '"', '|', '?', '*' };

        /// <summary>
        /// Resolves a package-relative path under <paramref name="root"/> and returns the
        /// canonical absolute path. Throws UnauthorizedAccessException when the path escapes
        /// the root, contains traversal, UNC, drive or device tokens.
        /// </summary>
        public static string Resolve(string root, string path)
        {
            // A blank root would canonicalize to null anyway; rejecting it here throws before any
            // path work is done.
            if (string.IsNullOrWhiteSpace(root))
                throw new UnauthorizedAccessException(AccessDeniedMessage);

            string resolved;
            if (!TryResolve(root, path, out resolved))
                throw new UnauthorizedAccessException(AccessDeniedMessage);

            return resolved;
        }

        /// <summary>True when the resolved path stays inside the root (or equals the root).</summary>
        public static bool IsInside(string root, string path)
        {
            string resolved;
            return !string.IsNullOrWhiteSpace(root) && TryResolve(root, path, out resolved);
        }

        /// <summary>
        /// True for a plain package-relative path - no drive, UNC, traversal or device token.
        /// </summary>
        public static bool IsPlainRelativePath(string path)
        {
            // A NUL byte anywhere fails the whole path, so later checks never see a string
            // truncated by native APIs.
            if (string.IsNullOrEmpty(path) || path.IndexOf('\0') >= 0)
                return false;

            // Two leading separators in either style, such as "//host", count as UNC and are not
            // relative.
            if (DriveAbsolute.IsMatch(path) || (path.Length >= 2 && IsSeparator(path[0]) && IsSeparator(path[1])))
                return false;

            // Empty and "." segments are skipped, so "a//./b" is plain, while ".." fails
            // IsPlainPart because it ends with a dot.
            return path.Split(new[] { '\\', '/' })
                .Where(part => part.Length > 0 && part != ".")
                .All(IsPlainPart);
        }

        /// <summary>True for a bare name segment with no separators and no traversal tokens.</summary>
        public static bool IsPlainName(string name)
        {
            // A name is one segment, so any separator fails it here instead of being split apart.
            if (string.IsNullOrEmpty(name) || name == "." || name.IndexOf('\0') >= 0
                || name.IndexOfAny(new[] { '\\', '/' }) >= 0)
                return false;

            return IsPlainPart(name);
        }

        /// <summary>
        /// Resolves <paramref name="path"/> under <paramref name="root"/>. The path may be
        /// package-relative (rooted at <paramref name="root"/>), a drive-absolute path
        /// (C:/..., C:\...) or a UNC path. Every form is canonicalized and must stay inside
        /// <paramref name="root"/>; drive-absolute and UNC paths are accepted only when they
        /// fall inside <paramref name="root"/>, otherwise the call fails.
        /// UNC device paths (\\?\, \\.\) and reserved DOS device names are always rejected.
        /// </summary>
        public static bool TryResolve(string root, string path, out string resolved)
        {
            resolved = null;
            // An empty path is refused rather than taken as the root; only a path made only of
            // separators maps to the root.
            if (string.IsNullOrEmpty(path) || path.IndexOf('\0') >= 0)
                return false;

            // The root itself must be drive-absolute or UNC; a relative root makes every call
            // fail.
            string rootCanonical = Canonicalize(root, requireAbsolute: true);
            if (rootCanonical == null)
                return false;

            // A path made only of separators points at the root itself.
            if (path.All(IsSeparator))
            {
                resolved = rootCanonical;
                return true;
            }

            // Either separator style counts, so "//srv/share" and "\\srv\share" are both treated
            // as UNC.
            bool isUnc = path.Length >= 2 && IsSeparator(path[0]) && IsSeparator(path[1]);
            bool isDriveAbsolute = DriveAbsolute.IsMatch(path);

            if (isUnc || isDriveAbsolute)
            {
                // Device namespace forms (\\?\..., \\.\...) carry a '?' or '.' immediately
                // after the two leading separators and are always outside package roots.
                if (isUnc && path.Length >= 3 && (path[2] == '?' || path[2] == '.')
                    && (path.Length == 3 || IsSeparator(path[3])))
                    return false;

                string absolute = Canonicalize(path, requireAbsolute: true);
                // An absolute path is accepted only after canonicalizing, so "C:/www/./site" is
                // compared as "C:\www\site".
                if (absolute == null || !IsSameOrBelow(rootCanonical, absolute))
                    return false;

                resolved = absolute;
                return true;
            }

            // Relative input never gets a prefix, and ".." fails IsPlainPart, so the joined result
            // cannot climb above the root.
            string relative = Canonicalize(path, requireAbsolute: false);
            if (relative == null)
                return false;

            // A drive root canonicalizes as "C:\", so no second separator is added there: "C:\" +
            // "a" gives "C:\a" and "C:\www" + "a" gives "C:\www\a".
            resolved = relative.Length == 0
                ? rootCanonical
                : rootCanonical.EndsWith(@"\", StringComparison.Ordinal) ? rootCanonical + relative : rootCanonical + @"\" + relative;
            return true;
        }

        /// <summary>
        /// Normalizes a path into its canonical absolute form. Drive-root and UNC share-root
        /// forms are preserved as "C:\" and "\\server\share[\...]" and empty or "." segments are
        /// dropped; returns null for paths that are relative (when requireAbsolute), shorter
        /// than a share root, or contain device/traversal tokens.
        /// </summary>
        private static string Canonicalize(string path, bool requireAbsolute)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            string prefix = string.Empty;
            string body = path;
            bool driveRoot = false;

            // The UNC test comes before the drive test; both lead to a prefix and a body that is
            // split the same way.
            if (path.Length >= 2 && IsSeparator(path[0]) && IsSeparator(path[1]))
            {
                prefix = @"\\";
                body = path.Substring(2);
            }
            else if (DriveAbsolute.IsMatch(path))
            {
                // The drive prefix keeps the letter's case as given; containment is compared
                // without regard to case later.
                prefix = path.Substring(0, 2);
                body = path.Substring(2);
                driveRoot = true;
            }
            else if (requireAbsolute)
            {
                return null;
            }

            var parts = new List<string>();
            foreach (string part in body.Split(new[] { '\\', '/' }))
            {
                // Repeated separators and "." segments collapse, so "C:\\a\.\b" becomes "C:\a\b".
                if (part.Length == 0 || part == ".")
                    continue;
                if (!IsPlainPart(part))
                    return null;
                parts.Add(part);
            }

            // In "\\server\share\dir" the first two parts are server and share, so fewer than two
            // cannot name a share.
            if (prefix == @"\\")
            {
                // A UNC path must address at least \\server\share.
                if (parts.Count < 2)
                    return null;
                return prefix + string.Join(@"\", parts);
            }

            if (driveRoot)
                return parts.Count == 0 ? prefix + @"\" : prefix + @"\" + string.Join(@"\", parts);

            // For relative input this may return an empty string, which the caller maps to the
            // root.
            return string.Join(@"\", parts);
        }

        /// <summary>
        /// Rejects segments that Win32 rewrites silently into a different file - trailing dot,
        /// trailing space - plus colon tokens (NTFS alternate data streams) and control bytes.
        /// Combined with the reserved-name guard this keeps the canonical path byte-for-byte
        /// the file that is actually opened.
        /// </summary>
        private static bool IsPlainPart(string part)
        {
            // This rule also rejects "." and ".." as segments, which makes it the traversal guard
            // for every caller.
            if (part.EndsWith(".", StringComparison.Ordinal) || part.EndsWith(" ", StringComparison.Ordinal))
                return false;
            if (part.IndexOf(':') >= 0)
                return false;
            if (part.IndexOfAny(InvalidNameChars) >= 0 || part.Any(c => c < 0x20))
                return false;
            // The pattern allows an extension, so "nul.txt" and "COM1.log" are rejected as well as
            // the bare names.
            return !ReservedDeviceName.IsMatch(part);
        }

        /// <summary>
        /// True when <paramref name="pathCanonical"/> equals <paramref name="rootCanonical"/>
        /// or sits below it - unlike StartsWith this cannot be fooled by a sibling folder that
        /// only shares the root name as a prefix (C:\www vs C:\wwwother).
        /// </summary>
        private static bool IsSameOrBelow(string rootCanonical, string pathCanonical)
        {
            // The trailing separator is trimmed so that "C:\" and "C:\a" compare as "C:" and
            // "C:\a", and the check then adds one "\" back.
            string root = rootCanonical.TrimEnd('\\');
            string path = pathCanonical.TrimEnd('\\');

            // The comparison ignores case, so "C:\WWW\a" counts as inside "c:\www".
            return string.Equals(path, root, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(root + @"\", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsSeparator(char c)
        {
            return c == '\\' || c == '/';
        }
    }
}
