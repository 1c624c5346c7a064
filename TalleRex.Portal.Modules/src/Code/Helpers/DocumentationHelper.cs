/*
 * Serves portal pages for documentation notes, passwords and certificates in three ways: it
 * decides whether the logged-in user may view an item, it fetches paged lists from the enterprise
 * services, and it builds URLs to the controls that show or edit items. Static members keep no
 * state of their own apart from the session-backed CancelUrl and ReturnUrl, and they read the
 * current user through PanelSecurity. Instance members store the last paged result in private
 * fields, so each Get...Paged or Get...LogPaged call must come before its matching count call on
 * the same instance. URL builders resolve a module ID from the site configuration, pass a page
 * key, control key and parameters to PortalControlBase.EditUrlStat, and then make the result
 * absolute. CanViewItem and GetAvailableHoursDictionary share the value -1, which CanViewItem
 * treats as an unlimited viewing window.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using ES = TalleRex.EnterpriseServer;
using ESB = TalleRex.EnterpriseServer.Base;
using TalleRex.WebPortal;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// An instance is needed only for the paged list methods and their count companions, which
    /// share the private result fields; all other members are static.
    /// </summary>
    public class DocumentationHelper
    {

        /// <summary>
        /// The member names also serve as page keys in CreateUrl, so renaming a member changes
        /// every URL built from it.
        /// </summary>
        public enum Page
        {
            DocumentationNotes,
            DocumentationPasswords,
            DocumentationCertificates,
            // ConfirmationPage links an approved Document here; no module of this portal serves it (GetModuleId falls back to passwords).
            FileView = 3
        }
        /// <summary>
        /// Returns the dictionary key of the first configured module whose definition ID matches
        /// the page, compared case-insensitively under the current culture; First throws
        /// InvalidOperationException when the site has no such module, so a missing module fails
        /// here rather than yielding a default ID.
        /// </summary>
        public static int GetModuleId(Page page)
        {
            return PortalConfiguration.Site.Modules.First(x => String.Equals(x.Value.ModuleDefinitionID,
                page == Page.DocumentationNotes ? "DocumentationNotes" :
                page == Page.DocumentationCertificates ? "DocumentationCertificates" :
                "DocumentationPasswords",
                StringComparison.CurrentCultureIgnoreCase)).Key;
        }
        /// <summary>
        /// Uses the same lookup as GetModuleId, but for the module whose definition ID is the
        /// simple name produced by nameof(ExchangeServer), so renaming that type changes the key
        /// searched for. Every Exchange-hosted control URL below depends on this lookup and throws
        /// the same way when the module is absent.
        /// </summary>
        public static int GetExchangeModuleId()
        {
            return PortalConfiguration.Site.Modules.First(x => String.Equals(x.Value.ModuleDefinitionID,
                $"{nameof(ExchangeServer)}", StringComparison.CurrentCultureIgnoreCase)).Key;
        }

        /// <summary>
        /// Stored in the session so the value survives redirects between documentation pages in one
        /// session. The getter returns null when nothing was stored, otherwise the stored object's
        /// ToString(). Both accessors need HttpContext.Current and its session, so they fail
        /// outside a request.
        /// </summary>
        public static string CancelUrl
        {
            get
            {
                object url = HttpContext.Current.Session["Documentation.CancelUrl"];
                return (url != null) ? url.ToString() : null;
            }
            set { HttpContext.Current.Session["Documentation.CancelUrl"] = value; }
        }

        /// <summary>
        /// Uses the same session storage pattern as CancelUrl under its own key, so the two values
        /// are set and cleared independently.
        /// </summary>
        public static string ReturnUrl
        {
            get
            {
                object url = HttpContext.Current.Session["Documentation.ReturnUrl"];
                return (url != null) ? url.ToString() : null;
            }
            set { HttpContext.Current.Session["Documentation.ReturnUrl"] = value; }
        }

        /// <summary>
        /// Checks the rules in a fixed order and returns at the first one that applies. No
        /// logged-in user denies access, a qualifying administrator is allowed, a non-private item
        /// is allowed and a listed authorizer is allowed. Otherwise the user's own approved access
        /// entry must still be inside its time window. accessItems and authorizers are only
        /// dereferenced for private items, and there without null checks, so callers must pass
        /// lists for those, even empty ones.
        /// </summary>
        public static bool CanViewItem(bool accessForAdminPeer, bool isPrivate, int availableHours,
                                       List<ESB.Documentation.Access.AccessItem> accessItems,
                                       List<int> authorizers)
        {
            var currentUser = PanelSecurity.LoggedUser;
            if (currentUser == null)
            {
                return false;
            }
            // An administrator who is a peer falls through to the remaining checks unless
            // accessForAdminPeer is true; a non-peer administrator returns true here before the
            // private check is reached.
            if (currentUser.Role == UserRole.Administrator)
            {
                if (accessForAdminPeer || currentUser.IsPeer == false)
                {
                    return true;
                }
            }
            if (!isPrivate)
            {
                return true;
            }

            // Authorizers see a private item without needing an access entry of their own.
            if (authorizers.Contains(currentUser.Id))
            {
                return true;
            }


            // Only the first entry for this user is considered; if the list holds several, the
            // later ones are not looked at, even when one of them is approved.
            var accessItem = accessItems.FirstOrDefault(
                ai => ai.AccessUserId == currentUser.Id);

            if(accessItem == null)
            {
                return false;
            }

            if (accessItem.AccessStatus != AccessStatus.Approved)
            {
                return false;
            }

            // A per-entry window applies only when both its start time and its hour count are set,
            // and then the availableHours argument is not used. -1 disables expiry, matching the
            // "never expires" choice in GetAvailableHoursDictionary. Example: a window of 24 whose
            // start was 30 hours ago gives 30 > 24, so access is denied; a start 20 hours ago is
            // allowed. Both windows subtract the stored times from DateTime.UtcNow, so those times
            // are taken as UTC.
            if (accessItem.SettedAccessAvailable.HasValue && accessItem.ViewAvaialbleHours.HasValue)
            {
                if (accessItem.ViewAvaialbleHours != -1
                    && (DateTime.UtcNow - accessItem.SettedAccessAvailable.Value).TotalHours > accessItem.ViewAvaialbleHours.Value)
                {
                    return false;
                }
                return true;
            }
            // This fallback window is measured from the entry's last update with the
            // caller-supplied hour limit. Example: availableHours 8 and an UpdatedDate 10 hours
            // ago give 10 > 8, so access is denied; with availableHours 0, any elapsed time above
            // zero denies.
            if ((DateTime.UtcNow - accessItem.UpdatedDate).TotalHours > availableHours)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// These fields hold the last results of the paged service calls: each Get method
        /// overwrites its field and the matching count method reads it back. A count method called
        /// before its Get method on this instance finds the field null and throws
        /// NullReferenceException.
        /// </summary>
        ESB.Documentation.Notes.NotesPaged _notesPaged;
        ESB.Documentation.Notes.NotesLogPaged _notesLogPaged;
        ESB.Documentation.Passwords.PasswordsPaged _passwordsPaged;
        ESB.Documentation.Passwords.PasswordsLogPaged _passwordsLogPaged;

        ESB.Documentation.Certificates.CertificatesPaged _certificatesPaged;
        ESB.Documentation.Certificates.CertificatesLogPaged _certificatesLogPaged;

        /// <param name="users">filtered by users</param>
        /// <param name="locations">filtered by locations</param>
        /// <param name="devices">filtered by devices</param>
        public Note[] GetNotesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                                    int maximumRows, int startRowIndex, int[] users, int[] locations, int[] devices,
                                    int tagType, int tagTypeId)
        {
            // Surrounds non-empty filter text with %, e.g. "srv" becomes "%srv%"; null or empty
            // filter text is sent unchanged.
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            // A page size of 0 is read as no limit, so Int32.MaxValue rows are requested.
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            // Each of users, locations and devices being exactly { 0 } means no tag filter: the
            // service pages and counts on its own and its items are returned directly. Any other
            // shape, including an empty array, takes the filtering path below. A null array that
            // is reached here throws at .Length.
            if (users.Length == 1 && users[0] == 0 &&
                locations.Length == 1 && locations[0] == 0 &&
                devices.Length == 1 && devices[0] == 0)
            {
                _notesPaged = ES.Services.Notes.GetNotesPaged(userId, filterColumn, filterValue, sortColumn, startRowIndex,
                                                                maximumRows, tagType, tagTypeId);
                return _notesPaged.Items;
            }
            // Filtering needs every candidate, so the full list is requested from row 0 and paging
            // is applied locally after filtering. Each item is then re-read with GetNoteById, and
            // the tag list from that call is what gets checked, which costs one service call per
            // item.
            _notesPaged = ES.Services.Notes.GetNotesPaged(userId, filterColumn, filterValue, sortColumn, 0,
                                                                Int32.MaxValue, tagType, tagTypeId);

            var filteredNotes = new List<Note>();
            foreach (var note in _notesPaged.Items)
            {
                var filteredTaggedItemsUsers = new List<TaggedItem>();
                var filteredTaggedItemsLocations = new List<TaggedItem>();
                var filteredTaggedItemsDevices = new List<TaggedItem>();
                var fullNote = ES.Services.Notes.GetNoteById(note.Id);
                // Exchange users and organization users are both matched against the users array,
                // while locations and devices each match only their own array.
                foreach (var tagedItem in fullNote.TagItemModels)
                {
                    if (tagedItem.TagType == TagType.ExchangeUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.OrganizationUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }

                    if (tagedItem.TagType == TagType.Location && locations.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsLocations.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.Device && devices.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsDevices.Add(tagedItem);
                    }
                }
                // An item is kept if at least one of its tags matched in any category, and the
                // Exists check on Id keeps it to a single entry even when several categories
                // match. For a user match, the item's TagItemModels is set to the matched user
                // tags before it is added.
                if (filteredTaggedItemsUsers.Count > 0)
                {
                    var noteUserForAdd = note;
                    noteUserForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredNotes.Exists(n => n.Id == noteUserForAdd.Id))
                    {
                        filteredNotes.Add(noteUserForAdd);
                    }
                }
                if (filteredTaggedItemsLocations.Count > 0)
                {
                    var noteLocationForAdd = note;
                    noteLocationForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredNotes.Exists(n => n.Id == noteLocationForAdd.Id))
                    {
                        filteredNotes.Add(noteLocationForAdd);
                    }
                }
                if (filteredTaggedItemsDevices.Count > 0)
                {
                    var noteDeviceForAdd = note;
                    noteDeviceForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredNotes.Exists(n => n.Id == noteDeviceForAdd.Id))
                    {
                        filteredNotes.Add(noteDeviceForAdd);
                    }
                }
            }
            // The count later reported by GetNotesPagedCount becomes the filtered total rather
            // than the service total, and Skip/Take then cuts out the requested page. Example: 25
            // matches with startRowIndex 10 and maximumRows 10 return matches 11 to 20, while the
            // count stays 25.
            _notesPaged.Count = filteredNotes.Count;
            return filteredNotes.Skip(startRowIndex).Take(maximumRows).ToArray();

        }
        /// <summary>
        /// Valid only after GetNotesPaged on this instance; it returns the service count in the
        /// unfiltered case and the filtered total otherwise.
        /// </summary>
        public int GetNotesPagedCount()
        {
            return _notesPaged.Count;
        }
        /// <summary>
        /// Applies the same wildcard and page-size rules as GetNotesPaged but does no tag
        /// filtering, so the service does the paging and its Count is kept as returned.
        /// </summary>
        public NotesLog[] GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn,
                                    int maximumRows, int startRowIndex)
        {
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            _notesLogPaged = ES.Services.NotesLog.GetNotesLogPaged(noteId,
                                                            filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _notesLogPaged.Items;
        }
        /// <summary>
        /// Reads the count stored by the last GetNotesLogPaged call on this instance.
        /// </summary>
        public int GetNotesLogPagedCount()
        {
            return _notesLogPaged.Count;
        }
        /// <summary>
        /// One ID value is sent under a key chosen by page: certificateId for certificates,
        /// passwordId for passwords and noteId for the other pages. Example:
        /// DocumentationPasswords, 7 and 3 yield the parameters passwordId=7 and UserID=3 for the
        /// edit_item control of the passwords module.
        /// </summary>
        public static string GetEditItemPageUrl(Page page, int noteId, int userId)
        {
            return CreateUrl(page, "edit_item", new[]
                                                     {
                                                          page == Page.DocumentationCertificates ? $"certificateId={noteId}" :
                                                          page == Page.DocumentationPasswords ? $"passwordId={noteId}" :
                                                          $"noteId={noteId}", $"UserID={userId}"
                                                     });
        }
        /// <summary>
        /// Builds the view_notes control URL on the SpaceExchangeServer page of the Exchange
        /// module, carrying the tag selection, the item, the space and the tab to return to. The
        /// password and certificate viewers below differ only in their control key.
        /// </summary>
        public static string GetViewNotesControlUrl(ESB.Documentation.Tags.TagType tagType, int userId, int tagTypeId,
                                                    int itemId, string returnTabUrl, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"itemId={itemId.ToString()}",
                            $"tagTypeId={tagTypeId.ToString()}",
                            $"SpaceID={spaceId}",
                            $"returnTabUrl={returnTabUrl}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_notes", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Takes the same parameters as GetViewNotesControlUrl, aimed at the view_passwords
        /// control.
        /// </summary>
        public static string GetViewPasswordsControlUrl(ESB.Documentation.Tags.TagType tagType, int userId, int tagTypeId,
                                                    int itemId, string returnTabUrl, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"itemId={itemId.ToString()}",
                            $"tagTypeId={tagTypeId.ToString()}",
                            $"SpaceID={spaceId}",
                            $"returnTabUrl={returnTabUrl}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_passwords", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Takes the same parameters again, for the view_certificates control.
        /// </summary>
        public static string GetViewCertificateControlUrl(ESB.Documentation.Tags.TagType tagType, int userId, int tagTypeId,
                                                    int itemId, string returnTabUrl, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"itemId={itemId.ToString()}",
                            $"tagTypeId={tagTypeId.ToString()}",
                            $"SpaceID={spaceId}",
                            $"returnTabUrl={returnTabUrl}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_certificates", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Unlike the other viewers, this one also sends the user as CurrentUserID and spells the
        /// item key ItemID, so these names must stay in step with the control that reads them.
        /// </summary>
        public static string GetViewPhotoGalleryControlUrl(ESB.Documentation.Tags.TagType tagType, int userId, int tagTypeId,
                                                    int itemId, string returnTabUrl, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"CurrentUserID={userId.ToString()}",
                            $"ItemID={itemId}",
                            $"tagTypeId={tagTypeId}",
                            $"SpaceID={spaceId}",
                            $"returnTabUrl={returnTabUrl}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_photo_gallery", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Targets the locations_ip_addresses control, with the item key spelled ItemId and no user
        /// parameter.
        /// </summary>
        public static string GetViewExternalIpControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, string returnTabUrl, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"ItemId={itemId}",
                            $"tagTypeId={tagTypeId}",
                            $"SpaceID={spaceId}",
                            $"returnTabUrl={returnTabUrl}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "locations_ip_addresses", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Sends no returnTabUrl, so the locations_allocate_ip control receives only the tag, item
        /// and space from this URL.
        /// </summary>
        public static string GetViewAllocateExternalIpControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"ItemId={itemId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "locations_allocate_ip", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Uses the same four parameters as the allocate URL, for the location_add_ip control.
        /// </summary>
        public static string GetViewAddExternalIpControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"ItemId={itemId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "location_add_ip", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Points at the DocumentationPhotoGallery page under the notes module with an empty
        /// control key, whereas GetViewPhotoGalleryControlUrl goes through the Exchange module.
        /// GetModuleId throws here if no notes module is configured.
        /// </summary>
        public static string GetPhotoGalleryControlUrl(int userId, int itemId)
        {
            var parameters = new[]
                        {
                            $"CurrentUserID={userId}",
                            $"ItemID={itemId}"
                        };
            var url = PortalControlBase.EditUrlStat("DocumentationPhotoGallery", GetModuleId(Page.DocumentationNotes), string.Empty, string.Empty, string.Empty, parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Opens the view_notes_new control with only the tag target, item and space; no note ID is
        /// sent.
        /// </summary>
        public static string GetViewNewNotesControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_notes_new", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Adds the record's ID and the user, sent as UserID, to the new-item parameters. The
        /// password and certificate edit URLs below follow the same layout with passwordId and
        /// certificateId.
        /// </summary>
        public static string GetViewEditNotesControlUrl(int noteId, ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int userId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"noteId={noteId}",
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"UserID={userId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_notes_edit_note", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Uses the same layout as GetViewEditNotesControlUrl, with the ID sent as passwordId, for
        /// view_passwords_edit_password.
        /// </summary>
        public static string GetViewEditPasswordsControlUrl(int passwordId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int userId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"passwordId={passwordId}",
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"UserID={userId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_passwords_edit_password", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Uses the same layout again, with the ID sent as certificateId, for
        /// view_certificates_edit_certificate.
        /// </summary>
        public static string GetViewEditCertificatesControlUrl(int certificateId, TalleRex.EnterpriseServer.Base.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int userId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"certificateId={certificateId}",
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"UserID={userId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_certificates_edit_certificate", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Uses the enum member name as the page key, e.g. Page.DocumentationNotes gives the page
        /// key "DocumentationNotes" under the notes module. A FileView value gets the page key
        /// "FileView" with the module ID that GetModuleId returns for it.
        /// </summary>
        static string CreateUrl(Page page, string ctrl, string[] @params)
        {
            string url = PortalControlBase.EditUrlStat(page.ToString(), GetModuleId(page), string.Empty, string.Empty, ctrl, @params);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Builds the linked_item_view URL for the page's module; linkedTypeId is sent under the
        /// key linkedItemId.
        /// </summary>
        public static string GetLinkedItemView(Page page, ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                int linkedTypeId, int userId)
        {
            return CreateUrl(page, "linked_item_view",
                        new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId.ToString()}",
                            $"linkedItemId={linkedTypeId.ToString()}",
                            $"userId={userId.ToString()}"
                        });
        }
        /// <summary>
        /// Builds the same linked_item_view URL and parameter set as GetLinkedItemView.
        /// </summary>
        public static string GetLinkedItemViewWithReturnUrl(Page page, ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                int linkedTypeId, int userId)
        {
            return CreateUrl(page, "linked_item_view",
                        new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId.ToString()}",
                            $"linkedItemId={linkedTypeId.ToString()}",
                            $"userId={userId.ToString()}"
                        });
        }

        /// <summary>
        /// Reads the hour limit from the AuthorizerPolicy settings of the logged-in user's owner,
        /// or of the effective user when the owner ID is below 1, and returns 0 when neither lookup
        /// yields a settings object. PanelSecurity.LoggedUser is dereferenced directly, so a
        /// logged-in user is required here, unlike in CanViewItem, which returns false when there
        /// is none.
        /// </summary>
        public static int GetAvailableHours()
        {

            int ownerUserId = PanelSecurity.LoggedUser.OwnerId;
            if (ownerUserId < 1)
            {
                ownerUserId = PanelSecurity.EffectiveUserId;
            }

            int afterOwnerPolicyHours = 0;
            UserSettings settingsPeer = null;
            // An exception from the owner lookup is handled like missing settings and leads to the
            // effective-user lookup below; that second call has no catch, so its exceptions reach
            // the caller.
            try
            {
                settingsPeer = ES.Services.Users.GetUserSettings(ownerUserId, "AuthorizerPolicy");
            }
            catch (Exception)
            {
            }

            if (settingsPeer != null)
            {
                // Convert.ToInt32 parses the stored setting, so text that is not an integer throws
                // FormatException.
                afterOwnerPolicyHours = Convert.ToInt32(settingsPeer["DocumentationAuthorizerAvailableHours"]);
            }
            else
            {
                // When the owner ID was below 1, this repeats the request made above, because
                // ownerUserId already equals EffectiveUserId.
                var settingsOwner = ES.Services.Users.GetUserSettings(PanelSecurity.EffectiveUserId, "AuthorizerPolicy");
                if (settingsOwner != null)
                {
                    afterOwnerPolicyHours = Convert.ToInt32(settingsOwner["DocumentationAuthorizerAvailableHours"]);
                }
            }
            return afterOwnerPolicyHours;


        }


        /// <summary>
        /// The log, password and history URLs share one shape: the page's module, a linked_item_*
        /// control key, and the linked item and user IDs.
        /// </summary>
        public static string GetLogUrl(Page page, int linkedItemId, int userId)
        {
            return CreateUrl(page, "linked_item_log",
                        new[] { $"linkedItemId={linkedItemId.ToString()}", $"userId={userId.ToString()}" });
        }
        public static string GetPasswordUrl(Page page, int linkedItemId, int userId)
        {
            return CreateUrl(page, "linked_item_password",
                        new[] { $"linkedItemId={linkedItemId.ToString()}", $"userId={userId.ToString()}" });
        }
        public static string GetHistoryUrl(Page page, int linkedItemId, int userId)
        {
            return CreateUrl(page, "linked_item_history",
                        new[] { $"linkedItemId={linkedItemId.ToString()}", $"userId={userId.ToString()}" });
        }

        /// <summary>
        /// Keys are hour counts as strings and values are the labels shown for them. The month key
        /// is computed from today, so it ranges from 672 to 744 and cannot collide with the fixed
        /// keys. "-1" is the value CanViewItem treats as an unlimited window.
        /// </summary>
        public static Dictionary<string, string> GetAvailableHoursDictionary()
        {
            string oneMonthHoursCount = Convert.ToInt32(GetOneMonthHoursFromToday()).ToString();
            return new Dictionary<string, string>
                       {
                           {"1", "1 hour"},
                           {"12", "12 hours"},
                           {"24", "1 day"},
                           {"168", "1 week"},
                           {oneMonthHoursCount, "1 month"},
                           {"-1", "never expires"}
                       };
        }

        /// <summary>
        /// Measures the actual length of the month starting today; the time of day cancels out in
        /// the subtraction. From 15 January to 15 February is 31 days, or 744 hours. From 31
        /// January, AddMonths stops at the last day of February, giving 28 or 29 days.
        /// </summary>
        static double GetOneMonthHoursFromToday()
        {
            DateTime today = DateTime.Now;
            return (today.AddMonths(1) - today).TotalHours;
        }
        /// <summary>
        /// For an Organization tag, the URL goes to the DocumentationNotes page and module, found
        /// with the same lookup GetModuleId uses for notes. Every other tag type goes to the
        /// Exchange module, as the other new-item URLs do. UserId is taken from
        /// PanelSecurity.SelectedUserId rather than from a parameter.
        /// </summary>
        public static string GetViewNewPasswordsControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"SpaceID={spaceId}",
                            $"UserId={PanelSecurity.SelectedUserId}"
                        };
            var url = PortalControlBase.EditUrlStat(tagType == ESB.Documentation.Tags.TagType.Organization ? "DocumentationNotes" : "SpaceExchangeServer", tagType == ESB.Documentation.Tags.TagType.Organization ? PortalConfiguration.Site.Modules.First(x => String.Equals(x.Value.ModuleDefinitionID,
                                                                                                    "DocumentationNotes", StringComparison.CurrentCultureIgnoreCase)).Key : GetExchangeModuleId(), string.Empty, string.Empty, "view_passwords_new", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }
        /// <summary>
        /// Takes the same parameters as GetViewNewNotesControlUrl, for view_certificates_new;
        /// unlike the password version, it uses the Exchange module for every tag type.
        /// </summary>
        public static string GetViewNewCertificatesControlUrl(ESB.Documentation.Tags.TagType tagType, int tagTypeId,
                                                    int itemId, int spaceId)
        {
            var parameters = new[]
                        {
                            $"tagType={tagType.ToString()}",
                            $"tagTypeId={tagTypeId}",
                            $"itemId={itemId}",
                            $"SpaceID={spaceId}"
                        };
            var url = PortalControlBase.EditUrlStat("SpaceExchangeServer", GetExchangeModuleId(), string.Empty, string.Empty, "view_certificates_new", parameters);
            return VirtualPathUtility.ToAbsolute(url);
        }

        public Password[] GetPasswordsPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                                   int maximumRows, int startRowIndex, int[] users, int[] locations, int[] devices,
                                   int tagType, int tagTypeId, bool showDeleted)
        {
            // Follows GetNotesPaged step for step and forwards showDeleted to both service calls;
            // the filtering path calls GetPasswordById once for each returned password.
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            // An array of exactly { 0 } in all three filters again means no tag filter, with
            // paging done by the service.
            if (users.Length == 1 && users[0] == 0 &&
                locations.Length == 1 && locations[0] == 0 &&
                devices.Length == 1 && devices[0] == 0)
            {
                _passwordsPaged = ES.Services.Passwords.GetPasswordsPaged(userId, filterColumn, filterValue, sortColumn, startRowIndex,
                                                                maximumRows, tagType, tagTypeId, showDeleted);
                return _passwordsPaged.Items;
            }
            _passwordsPaged = ES.Services.Passwords.GetPasswordsPaged(userId, filterColumn, filterValue, sortColumn, 0,
                                                                Int32.MaxValue, tagType, tagTypeId, showDeleted);

            var filteredPasswords = new List<Password>();
            foreach (var password in _passwordsPaged.Items)
            {
                var filteredTaggedItemsUsers = new List<TaggedItem>();
                var filteredTaggedItemsLocations = new List<TaggedItem>();
                var filteredTaggedItemsDevices = new List<TaggedItem>();
                var fullPassword = ES.Services.Passwords.GetPasswordById(password.Id);
                foreach (var tagedItem in fullPassword.TagItemModels)
                {
                    if (tagedItem.TagType == TagType.ExchangeUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.OrganizationUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }

                    if (tagedItem.TagType == TagType.Location && locations.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsLocations.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.Device && devices.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsDevices.Add(tagedItem);
                    }
                }
                // Each password is kept once on a match in any category. The count stored below
                // becomes the filtered total that GetPasswordsPagedCount returns.
                if (filteredTaggedItemsUsers.Count > 0)
                {
                    var passwordUserForAdd = password;
                    passwordUserForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredPasswords.Exists(n => n.Id == passwordUserForAdd.Id))
                    {
                        filteredPasswords.Add(passwordUserForAdd);
                    }
                }
                if (filteredTaggedItemsLocations.Count > 0)
                {
                    var passwordLocationForAdd = password;
                    passwordLocationForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredPasswords.Exists(n => n.Id == passwordLocationForAdd.Id))
                    {
                        filteredPasswords.Add(passwordLocationForAdd);
                    }
                }
                if (filteredTaggedItemsDevices.Count > 0)
                {
                    var passwordDeviceForAdd = password;
                    passwordDeviceForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredPasswords.Exists(n => n.Id == passwordDeviceForAdd.Id))
                    {
                        filteredPasswords.Add(passwordDeviceForAdd);
                    }
                }
            }
            _passwordsPaged.Count = filteredPasswords.Count;
            return filteredPasswords.Skip(startRowIndex).Take(maximumRows).ToArray();

        }
        /// <summary>
        /// Valid only after GetPasswordsPaged on this instance.
        /// </summary>
        public int GetPasswordsPagedCount()
        {
            return _passwordsPaged.Count;
        }
        /// <summary>
        /// Lists the log with the shared wildcard and page-size rules; the service does the paging
        /// and its Count is kept as returned.
        /// </summary>
        public PasswordsLog[] GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn,
                                    int maximumRows, int startRowIndex)
        {
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            _passwordsLogPaged = ES.Services.Passwords.GetPasswordsLogPaged(passwordId,
                                                            filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _passwordsLogPaged.Items;
        }
        /// <summary>
        /// Reads the count stored by the last GetPasswordsLogPaged call on this instance.
        /// </summary>
        public int GetPasswordsLogPagedCount()
        {
            return _passwordsLogPaged.Count;
        }
        /// <summary>
        /// Runs the same algorithm as GetNotesPaged for certificates, forwarding showDeleted and
        /// making one GetCertificateById call per item on the filtering path.
        /// </summary>
        public Certificate[] GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
                            int maximumRows, int startRowIndex, int[] users, int[] locations, int[] devices, 
                            int tagType, int tagTypeId, bool showDeleted)
        {
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            if (users.Length == 1 && users[0] == 0 &&
                locations.Length == 1 && locations[0] == 0 &&
                devices.Length == 1 && devices[0] == 0)
            {
                _certificatesPaged = ES.Services.Certificates.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, startRowIndex,
                                                                maximumRows, tagType, tagTypeId, showDeleted);
                return _certificatesPaged.Items;
            }
            _certificatesPaged = ES.Services.Certificates.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, 0,
                                                                Int32.MaxValue, tagType, tagTypeId, showDeleted);

            var filteredCertificates = new List<Certificate>();
            foreach (var password in _certificatesPaged.Items)
            {
                var filteredTaggedItemsUsers = new List<TaggedItem>();
                var filteredTaggedItemsLocations = new List<TaggedItem>();
                var filteredTaggedItemsDevices = new List<TaggedItem>();
                var fullPassword = ES.Services.Certificates.GetCertificateById(password.Id);
                foreach (var tagedItem in fullPassword.TagItemModels)
                {
                    if (tagedItem.TagType == TagType.ExchangeUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.OrganizationUser && users.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsUsers.Add(tagedItem);
                    }

                    if (tagedItem.TagType == TagType.Location && locations.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsLocations.Add(tagedItem);
                    }
                    if (tagedItem.TagType == TagType.Device && devices.Contains(tagedItem.TagTypeId))
                    {
                        filteredTaggedItemsDevices.Add(tagedItem);
                    }
                }
                // As in the other lists, a certificate is added once however many categories
                // match, and the stored Count is the filtered total taken before Skip/Take.
                if (filteredTaggedItemsUsers.Count > 0)
                {
                    var certificateUserForAdd = password;
                    certificateUserForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredCertificates.Exists(n => n.Id == certificateUserForAdd.Id))
                    {
                        filteredCertificates.Add(certificateUserForAdd);
                    }
                }
                if (filteredTaggedItemsLocations.Count > 0)
                {
                    var certificateLocationForAdd = password;
                    certificateLocationForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredCertificates.Exists(n => n.Id == certificateLocationForAdd.Id))
                    {
                        filteredCertificates.Add(certificateLocationForAdd);
                    }
                }
                if (filteredTaggedItemsDevices.Count > 0)
                {
                    var certificateDeviceForAdd = password;
                    certificateDeviceForAdd.TagItemModels = filteredTaggedItemsUsers;
                    if (!filteredCertificates.Exists(n => n.Id == certificateDeviceForAdd.Id))
                    {
                        filteredCertificates.Add(certificateDeviceForAdd);
                    }
                }
            }
            _certificatesPaged.Count = filteredCertificates.Count;
            return filteredCertificates.Skip(startRowIndex).Take(maximumRows).ToArray();

        }
        /// <summary>
        /// Valid only after GetCertificatesPaged on this instance.
        /// </summary>
        public int GetCertificatesPagedCount()
        {
            return _certificatesPaged.Count;
        }
        /// <summary>
        /// Lists the log with the same wildcard and page-size rules as the other log methods, with
        /// paging done by the service.
        /// </summary>
        public CertificatesLog[] GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn,
                                    int maximumRows, int startRowIndex)
        {
            if (!String.IsNullOrEmpty(filterValue))
            {
                filterValue = "%" + filterValue + "%";
            }
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }
            _certificatesLogPaged = ES.Services.Certificates.GetCertificatesLogPaged(certificateId,
                                                            filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);
            return _certificatesLogPaged.Items;
        }
        /// <summary>
        /// Reads the count stored by the last GetCertificatesLogPaged call on this instance.
        /// </summary>
        public int GetCertificatesLogPagedCount()
        {
            return _certificatesLogPaged.Count;
        }
    }
}
