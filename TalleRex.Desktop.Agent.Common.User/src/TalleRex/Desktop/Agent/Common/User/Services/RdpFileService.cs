using TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.User.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Writes .rdp files from portal, manages icons, shortcuts,
    /// and cleans up stale files.
    /// </summary>
    public class RdpFileService : Singleton<RdpFileService>
    {
        private const string RdsIconsFolder = "RDSIcons";
        private const string RdsLinksFolder = "RDSLinks";
        private const string AppIconsSubfolder = "Icons";
        private const string HashManifestFileName = "hashes.json";

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        private RdpFileService()
        {
        }

        // ============================================
        // HASH-BASED INCREMENTAL SYNC
        // Reads existing manifest to tell portal what we already have.
        // ============================================

        /// <summary>
        /// Reads the hash manifest from the existing RDP folder and builds
        /// a request that tells the portal which RDP/icons we already have.
        /// Portal will only include content for new or changed apps.
        /// </summary>
        public GetUserRemoteAppsRequest BuildHashRequest(string desktopFolderName)
        {
            // The same default folder name is used by provisioning and removal, so all three paths
            // resolve to the same branded folders.
            if (string.IsNullOrEmpty(desktopFolderName))
                desktopFolderName = "Sytera";

            var brandedRdpFolder = GetBrandedRdpFolder(desktopFolderName);
            var manifest = LoadHashManifest(brandedRdpFolder);

            // Returns null both when there is no manifest and when it is empty or unreadable. The
            // caller then asks without hashes and receives full content for every app.
            if (manifest == null || manifest.Count == 0) return null;

            var request = new GetUserRemoteAppsRequest
            {
                IconHashes = new Dictionary<string, string>(),
                RdpHashes = new Dictionary<string, string>()
            };

            foreach (var kvp in manifest)
            {
                if (!string.IsNullOrEmpty(kvp.Value.IconHash))
                    request.IconHashes[kvp.Key] = kvp.Value.IconHash;

                if (!string.IsNullOrEmpty(kvp.Value.RdpHash))
                    request.RdpHashes[kvp.Key] = kvp.Value.RdpHash;
            }

            Log.Info($"BuildHashRequest: sending {request.RdpHashes.Count} RDP hashes, {request.IconHashes.Count} icon hashes");
            return request;
        }

        /// <summary>Hash manifest: maps app DisplayName → RdpHash and IconHash.</summary>
        private class AppHashes
        {
            public string IconHash { get; set; }
            public string RdpHash { get; set; }
        }

        private Dictionary<string, AppHashes> LoadHashManifest(string rdpFolderPath)
        {
            try
            {
                var manifestPath = Path.Combine(rdpFolderPath, HashManifestFileName);
                if (!File.Exists(manifestPath))
                    return new Dictionary<string, AppHashes>();

                var json = File.ReadAllText(manifestPath, Encoding.UTF8);
                // A file holding only "null" deserializes to null. The fallback keeps callers from
                // ever getting null from this method.
                return JsonConvert.DeserializeObject<Dictionary<string, AppHashes>>(json)
                    ?? new Dictionary<string, AppHashes>();
            }
            catch (Exception ex)
            {
                // A corrupt or unreadable manifest is treated as empty. This costs one full
                // download instead of failing the sync.
                Log.Warn($"LoadHashManifest: {ex.Message}");
                return new Dictionary<string, AppHashes>();
            }
        }

        private void SaveHashManifest(string rdpFolderPath, Dictionary<string, AppHashes> manifest)
        {
            try
            {
                var manifestPath = Path.Combine(rdpFolderPath, HashManifestFileName);
                var json = JsonConvert.SerializeObject(manifest, Formatting.Indented);
                // A save failure is only logged. On the next run, hashes missing from the file
                // make the portal resend those apps in full.
                File.WriteAllText(manifestPath, json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Log.Warn($"SaveHashManifest: {ex.Message}");
            }
        }

        // ============================================
        // PATH HELPERS
        // ============================================

        private static string GetTalleRexRoot()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "TalleRex");
        }

        private static string GetRdsIconsRoot()
        {
            return Path.Combine(GetTalleRexRoot(), RdsIconsFolder);
        }

        private static string GetRdsLinksRoot()
        {
            return Path.Combine(GetTalleRexRoot(), RdsLinksFolder);
        }

        private static string GetBrandedRdpFolder(string desktopFolderName)
        {
            return Path.Combine(GetRdsIconsRoot(), desktopFolderName);
        }

        private static string GetBrandedLinksFolder(string desktopFolderName)
        {
            return Path.Combine(GetRdsLinksRoot(), desktopFolderName);
        }

        // ============================================
        // PROVISION — INCREMENTAL UPDATE
        // Adds new, updates changed, removes stale.
        // ============================================

        /// <summary>
        /// Provisions RemoteApps incrementally:
        /// - New apps: write .rdp file, icon, shortcut
        /// - Changed apps: overwrite .rdp file, icon if changed
        /// - Removed apps: delete stale .rdp files and shortcuts
        /// - Unchanged apps: server returned null for them, keep existing local files
        /// - Desktop shortcut: only create if it doesn't exist or points to wrong target
        /// </summary>
        public void ProvisionRemoteApps(UserRemoteAppsResult data, string desktopFolderName)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (string.IsNullOrEmpty(desktopFolderName))
                desktopFolderName = "Sytera";

            Log.Info($"RdpFileService.ProvisionRemoteApps: {data.Apps?.Count ?? 0} apps, folder '{desktopFolderName}'");

            var brandedRdpFolder = GetBrandedRdpFolder(desktopFolderName);
            var brandedLinksFolder = GetBrandedLinksFolder(desktopFolderName);
            var iconsFolder = Path.Combine(brandedRdpFolder, AppIconsSubfolder);

            EnsureDirectoryExists(brandedRdpFolder);
            EnsureDirectoryExists(iconsFolder);
            EnsureDirectoryExists(brandedLinksFolder);

            // Load existing manifest for hash comparison
            var manifest = LoadHashManifest(brandedRdpFolder);

            // Track which files are still valid (for stale cleanup)
            var activeRdpFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Case-insensitive to match Windows file names. Otherwise "App.rdp" and "app.rdp"
            // would count as different files in stale cleanup.
            var activeLnkFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // App names from the current server response, used for manifest cleanup
            var activeAppNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (data.Apps != null)
            {
                foreach (var app in data.Apps)
                {
                    var safeName = SanitizeFileName(app.DisplayName ?? "RemoteApp");

                    // Deduplicate by name
                    if (activeRdpFiles.Contains(safeName + ".rdp"))
                    {
                        int suffix = 2;
                        while (activeRdpFiles.Contains($"{safeName} ({suffix}).rdp"))
                            suffix++;
                        safeName = $"{safeName} ({suffix})";
                    }

                    // Determine icon — icon sent by the portal, or else an existing local icon.
                    string iconPath = null;
                    // Kept separately so an app whose icon hash is unchanged, and so arrives
                    // without icon bytes, still points its .rdp and shortcut at the icon saved
                    // earlier.
                    var fallbackIcon = Path.Combine(iconsFolder, safeName + ".ico");

                    if (!string.IsNullOrEmpty(app.IconContentsBase64))
                    {
                        // Portal sent icon bytes
                        iconPath = SaveAppIcon(iconsFolder, safeName, app.IconContentsBase64);
                    }
                    else if (File.Exists(fallbackIcon))
                    {
                        // Existing local icon fallback
                        iconPath = fallbackIcon;
                    }

                    // Write .rdp file if portal sent content
                    var rdpFileName = safeName + ".rdp";
                    var rdpFilePath = Path.Combine(brandedRdpFolder, rdpFileName);

                    if (!string.IsNullOrEmpty(app.RdpFileContent))
                    {
                        var rdpContent = app.RdpFileContent;

                        if (!string.IsNullOrEmpty(iconPath))
                        {
                            // The icon line is appended, not merged, so RdpFileContent must
                            // already end with a line break. Otherwise the setting joins the
                            // portal's last line. The value is the absolute local path, which
                            // depends on this user's LocalApplicationData.
                            rdpContent += $"remoteapplicationicon:s:{iconPath}\r\n";
                        }

                        File.WriteAllText(rdpFilePath, rdpContent, Encoding.UTF8);
                        Log.Info($"Wrote .rdp file: {rdpFilePath}");
                    }
                    else if (File.Exists(rdpFilePath))
                    {
                        // Portal said "unchanged" — existing file is still valid, skip rewrite
                        Log.Info($"RDP unchanged, skipping write: {rdpFilePath}");
                    }
                    else
                    {
                        // No content and no existing file — can't provision this app
                        Log.Warn($"Skipping '{app.DisplayName}': no content from portal and no local file");
                        // Skipped before anything is added to the active sets, so if an .rdp file
                        // exists under a different name it is removed as stale, and this app gets
                        // no shortcut and no manifest entry.
                        continue;
                    }

                    activeRdpFiles.Add(rdpFileName);

                    // Create shortcut only if RDP was newly written OR shortcut doesn't exist
                    var linkFileName = safeName + ".lnk";
                    var linkFilePath = Path.Combine(brandedLinksFolder, linkFileName);

                    // A rewritten .rdp file always gets its shortcut rebuilt, so the shortcut's
                    // icon and name follow the new content. An unchanged app only gets a shortcut
                    // when it is missing.
                    if (!string.IsNullOrEmpty(app.RdpFileContent) || !File.Exists(linkFilePath))
                    {
                        CreateAppShortcut(rdpFilePath, linkFilePath, iconPath, app.DisplayName);
                    }

                    activeLnkFiles.Add(linkFileName);

                    // Track this app name for cleanup
                    activeAppNames.Add(app.DisplayName);

                    // Save hashes to manifest for future runs
                    if (app.DisplayName != null)
                    {
                        if (!manifest.ContainsKey(app.DisplayName))
                            manifest[app.DisplayName] = new AppHashes();

                        if (!string.IsNullOrEmpty(app.RdpHash))
                            manifest[app.DisplayName].RdpHash = app.RdpHash;

                        if (!string.IsNullOrEmpty(app.IconHash))
                            manifest[app.DisplayName].IconHash = app.IconHash;
                    }
                }
            }

            // This runs after the loop so every file kept this run is already in the active sets.
            // Any other .rdp or .lnk in these branded folders is deleted, including files placed
            // there by hand.
            CleanStaleFiles(brandedRdpFolder, "*.rdp", activeRdpFiles);
            CleanStaleFiles(brandedLinksFolder, "*.lnk", activeLnkFiles);

            // Drop manifest entries for apps not included in this response.
            foreach (var appName in manifest.Keys.Where(k => !activeAppNames.Contains(k)).ToList())
            {
                manifest.Remove(appName);
            }

            // Save updated manifest
            SaveHashManifest(brandedRdpFolder, manifest);

            // Desktop shortcut
            var desktopPath = RemoteAppService.GetVisibleDesktopPath();
            // This runs after the links folder exists and is filled, so the desktop shortcut never
            // points at a missing folder.
            CreateDesktopShortcut(desktopPath, brandedLinksFolder, desktopFolderName);

            // Clean stale copies from local desktop when OneDrive redirection is active
            CleanLocalDesktop(desktopFolderName);

            Log.Info("RdpFileService.ProvisionRemoteApps complete.");
        }

        // ============================================
        // REMOVE
        // Removes the branded folder but NEVER touches the desktop shortcut.
        // ============================================

        public void RemoveRemoteApps(string desktopFolderName)
        {
            try
            {
                if (string.IsNullOrEmpty(desktopFolderName))
                    desktopFolderName = "Sytera";

                Log.Info($"RdpFileService.RemoveRemoteApps: folder '{desktopFolderName}'");

                // Delete branded RDP folder
                var brandedRdpFolder = GetBrandedRdpFolder(desktopFolderName);
                if (Directory.Exists(brandedRdpFolder))
                {
                    // Deletes the manifest together with the .rdp files and icons, so the next
                    // BuildHashRequest returns null and the portal sends everything.
                    FileService.Inst.DeleteDirectory(brandedRdpFolder);
                    Log.Info($"Deleted RemoteApp folder: {brandedRdpFolder}");
                }

                // Delete branded links folder
                var brandedLinksFolder = GetBrandedLinksFolder(desktopFolderName);
                if (Directory.Exists(brandedLinksFolder))
                {
                    FileService.Inst.DeleteDirectory(brandedLinksFolder);
                    Log.Info($"Deleted links folder: {brandedLinksFolder}");
                }

                // Delete conflict copies from Desktop
                var desktopPath = RemoteAppService.GetVisibleDesktopPath();
                // The last argument is false here and true in CreateDesktopShortcut before the
                // target check. The exact meaning of that flag lives in FileService.
                FileService.Inst.DeleteConflictCopies(desktopPath, desktopFolderName, "lnk", false);

                // Clean local desktop when OneDrive redirection is active
                CleanLocalDesktop(desktopFolderName);

                // The desktop shortcut is intentionally NOT touched here.
            }
            catch (Exception ex) { Log.Error(ex, "RdpFileService.RemoveRemoteApps"); }
        }

        // ============================================
        // ICON SAVING
        // ============================================

        /// <summary>
        /// Saves the icon to the local Icons folder.
        /// Detects format via magic bytes: ICO saved as-is, any other format
        /// (PNG, BMP, GIF, JPEG) is converted to ICO via GDI+.
        /// </summary>
        private string SaveAppIcon(string iconsFolderPath, string safeAppName, string base64Icon)
        {
            try
            {
                var iconBytes = Convert.FromBase64String(base64Icon);
                // Empty base64 decodes to zero bytes. Returning null avoids writing an empty .ico
                // that the fallback would pick up on later runs.
                if (iconBytes.Length == 0) return null;

                var iconPath = Path.Combine(iconsFolderPath, safeAppName + ".ico");

                if (IsIcoFormat(iconBytes))
                {
                    // Native ICO save directly
                    File.WriteAllBytes(iconPath, iconBytes);
                    Log.Info($"Saved app icon (ICO): {iconPath} ({iconBytes.Length} bytes)");
                }
                else
                {
                    var converted = ConvertImageToIco(iconBytes);
                    if (converted != null)
                    {
                        File.WriteAllBytes(iconPath, converted);
                        Log.Info($"Saved app icon (converted to ICO): {iconPath} ({converted.Length} bytes)");
                    }
                    else
                    {
                        // Conversion failed — save raw bytes with .ico so file exists.
                        File.WriteAllBytes(iconPath, iconBytes);
                        Log.Warn($"Icon conversion failed for '{safeAppName}', saved raw bytes: {iconPath}");
                    }
                }

                return iconPath;
            }
            catch (Exception ex)
            {
                Log.Warn($"SaveAppIcon failed for '{safeAppName}': {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Checks if the image data is already in ICO format (magic bytes: 00 00 01 00).
        /// </summary>
        private static bool IsIcoFormat(byte[] data)
        {
            // The ICO header starts with reserved 0 and type 1 as little-endian 16-bit values.
            // Arrays shorter than four bytes are never treated as ICO.
            return data.Length >= 4
                && data[0] == 0x00 && data[1] == 0x00
                && data[2] == 0x01 && data[3] == 0x00;
        }

        /// <summary>
        /// Converts image bytes (PNG, BMP, GIF, JPEG) to ICO format.
        /// Uses GDI+ to load the image and extract a native Windows icon.
        /// </summary>
        private byte[] ConvertImageToIco(byte[] imageBytes)
        {
            try
            {
                using (var ms = new MemoryStream(imageBytes))
                using (var sourceBitmap = new Bitmap(ms))
                {
                    // When no resize happens, this is the same object as sourceBitmap, which the
                    // using block disposes. needsDispose stops a second dispose.
                    Bitmap iconBitmap = sourceBitmap;
                    bool needsDispose = false;

                    // Resize if too large for ICO sub-image limit (256x256)
                    if (sourceBitmap.Width > 256 || sourceBitmap.Height > 256)
                    {
                        // This scales to exactly 256x256 without keeping the aspect ratio, so a
                        // 512x256 image is squashed.
                        iconBitmap = new Bitmap(sourceBitmap, new Size(256, 256));
                        needsDispose = true;
                    }

                    try
                    {
                        // GDI+ Bitmap.GetHicon() creates an HICON handle.
                        // Icon.FromHandle() wraps it, and Icon.Save() writes ICO format.
                        IntPtr hIcon = iconBitmap.GetHicon();
                        try
                        {
                            // Icon.FromHandle does not take ownership of the handle. Disposing the
                            // Icon leaves the HICON alive, which is why DestroyIcon is called in
                            // the finally.
                            using (var icon = Icon.FromHandle(hIcon))
                            using (var icoMs = new MemoryStream())
                            {
                                icon.Save(icoMs);
                                return icoMs.ToArray();
                            }
                        }
                        finally
                        {
                            DestroyIcon(hIcon);
                        }
                    }
                    finally
                    {
                        if (needsDispose) iconBitmap.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"ConvertImageToIco failed: {ex.Message}");
                return null;
            }
        }

        // ============================================
        // SHORTCUT CREATION
        // ============================================

        private void CreateAppShortcut(string rdpFilePath, string lnkFilePath, string iconFilePath, string displayName)
        {
            try
            {
                var lnkIcon = iconFilePath;
                // With no app icon, the shortcut uses the branded icon next to the agent binary.
                // BaseDirectory ends with a separator, so plain concatenation works here.
                if (string.IsNullOrEmpty(lnkIcon))
                    lnkIcon = AppDomain.CurrentDomain.BaseDirectory +
                              (RemoteAppService.IsSytera ? RemoteAppService.SyteraIconName : RemoteAppService.TalleRexIconName);

                FileService.Inst.CreateShortcut(
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "mstsc.exe"),
                    lnkFilePath,
                    lnkIcon,
                    displayName ?? "Remote Application",
                    $"\"{rdpFilePath}\"",
                    null,
                    null);

                Log.Info($"Created app shortcut: {lnkFilePath} → {rdpFilePath}");
            }
            catch (Exception ex)
            {
                Log.Warn($"CreateAppShortcut failed for '{displayName}': {ex.Message}");
            }
        }

        /// <summary>
        /// Removes files that are no longer in the active set.
        /// </summary>
        private void CleanStaleFiles(string folderPath, string searchPattern, HashSet<string> currentFiles)
        {
            try
            {
                foreach (var filePath in Directory.GetFiles(folderPath, searchPattern))
                {
                    var fileName = Path.GetFileName(filePath);
                    if (!currentFiles.Contains(fileName))
                    {
                        Log.Info($"Removing stale file: {filePath}");
                        FileService.Inst.DeleteFile(filePath);
                    }
                }
            }
            catch (Exception ex) { Log.Warn($"CleanStaleFiles({searchPattern}): {ex.Message}"); }
        }

        // ============================================
        // LOCAL DESKTOP CLEANUP (OneDrive-aware)
        // ============================================

        /// <summary>
        /// Removes stale RemoteApp conflict copies from the local desktop when
        /// OneDrive Known Folder Move redirected the visible desktop elsewhere.
        /// </summary>
        private void CleanLocalDesktop(string desktopFolderName)
        {
            try
            {
                var localDesktop = RemoteAppService.GetLocalDesktopPathIfDifferent();
                // Null means the visible desktop is the local one. Cleaning there would delete the
                // shortcut just created.
                if (localDesktop == null) return;

                Log.Info($"Cleaning stale RemoteApp copies from local desktop: {localDesktop}");
                FileService.Inst.DeleteConflictCopies(localDesktop, desktopFolderName, "lnk", false);

                var localFolder = Path.Combine(localDesktop, desktopFolderName);
                if (Directory.Exists(localFolder))
                {
                    FileService.Inst.DeleteDirectory(localFolder);
                    Log.Info($"Deleted stale local desktop folder: {localFolder}");
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"CleanLocalDesktop: {ex.Message}");
            }
        }

        /// <summary>
        /// Creates or updates the Desktop shortcut pointing to the branded links folder.
        /// First cleans conflict copies; if the shortcut then already points to the
        /// right target, nothing else is done.
        /// </summary>
        private void CreateDesktopShortcut(string desktopPath, string linksFolderPath, string desktopFolderName)
        {
            try
            {
                var desktopShortcutPath = Path.Combine(desktopPath, desktopFolderName + ".lnk");

                FileService.Inst.DeleteConflictCopies(desktopPath, desktopFolderName, "lnk", true);

                // If the shortcut exists and already points to the right folder, do nothing.
                if (string.Equals(
                        FileService.Inst.GetShortcutTarget(desktopShortcutPath),
                        linksFolderPath,
                        StringComparison.OrdinalIgnoreCase))
                {
                    Log.Info("Desktop shortcut already points to correct links folder — no changes needed.");
                    return;
                }

                // Target doesn't match — wrong target or missing.
                FileService.Inst.DeleteConflictCopies(desktopPath, desktopFolderName, "lnk", false);

                var shortcutIcon = AppDomain.CurrentDomain.BaseDirectory +
                                   (RemoteAppService.IsSytera ? RemoteAppService.SyteraIconName : RemoteAppService.TalleRexIconName);

                FileService.Inst.CreateShortcut(
                    linksFolderPath,
                    desktopShortcutPath,
                    shortcutIcon,
                    "Remote Applications",
                    null,
                    null,
                    null);
                Log.Info($"Created desktop shortcut: {desktopShortcutPath} → {linksFolderPath}");
            }
            catch (Exception ex) { Log.Error(ex, "CreateDesktopShortcut"); }
        }

        // ============================================
        // HELPERS
        // ============================================

        private void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Log.Info($"Created directory: {path}");
            }
        }

        private static string SanitizeFileName(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var safe = new string(name.Where(c => !invalid.Contains(c)).ToArray());
            // Names made only of invalid characters or whitespace fall back to "RemoteApp". Trim
            // runs after filtering, so "  A/B " becomes "AB".
            return string.IsNullOrWhiteSpace(safe) ? "RemoteApp" : safe.Trim();
        }
    }
}
