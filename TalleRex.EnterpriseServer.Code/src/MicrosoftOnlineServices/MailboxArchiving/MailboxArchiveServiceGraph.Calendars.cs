/*
 * Copies every calendar of the mailbox into the PST. The calendars are read through the shared
 * request limiter, and one top-level PST folder is created per calendar. Each event is then
 * converted to a MAPI appointment, saved as MSG bytes and queued on the PST writing query.
 * CreateCalendarsInPst must run before ProcessCalendarsCollection, because it replaces the shared
 * _allFoldersForPst list that the folder lookups resolve against. Calendars and events already
 * recorded in the process state are skipped. A failure on one event is counted and the event is
 * skipped, except for PST write failures; a failure at folder level ends the pass.
 */
using System.Diagnostics;
using System.Text;
using Aspose.Email.Mapi;
using Microsoft.Graph.Models;
using TalleRex.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

public partial class MailboxArchiveServiceGraph
{
	private void ProcessCalendars()
	{
		var calendars = _requestsLimiter.RunRequest(() => graphClientMail.GetCalendarsAsync(_processMailboxOptions.SmtpAddress));
		// Order matters here. The calendar entries must be in _allFoldersForPst before the
		// per-calendar folder lookups, otherwise they would resolve against the list left by the
		// previous item kind.
		CreateCalendarsInPst(calendars.ToList());
		ProcessCalendarsCollection(calendars.ToArray());
	}

	private void CreateCalendarsInPst(IReadOnlyCollection<Calendar> calendars)
	{
		_logAction?.Invoke("CreateCalendarFoldersInPst. Start", LogActionSeverity.Info);
		_taskManager.InterruptionPoint();
		// Every calendar is given a null parent, so each becomes a direct child of the primary
		// mailbox folder and any calendar nesting is flattened.
		var foldersForPst = calendars.Select(f => new EwsFolder
		{
			DisplayName = f.Name,
			FolderClass = CalendarFolderClass,
			ParentFolderId = null,
		}).ToArray();
		// Each entry maps a Graph calendar id to the same folder description, so
		// GetFolderIdFromPst can find the PST folder for that calendar.
		_allFoldersForPst = calendars.Select(c =>
			new EwsFolderChange
			{
				Folder = new EwsFolder { DisplayName = c.Name, ParentFolderId = null, FolderClass = CalendarFolderClass },
				FolderId = c.Id,
			}).ToArray();

		// With no calendars, the PST call is skipped, but _allFoldersForPst has still been
		// replaced by an empty array.
		if (foldersForPst.Any())
		{
			_mos.CreateFoldersInPst(_pstFileName, foldersForPst, _allFoldersForPst, PrimaryPstMailboxFolder);
		}

		_logAction?.Invoke("CreateCalendarFoldersInPst. End", LogActionSeverity.Info);
	}

	private void ProcessCalendarsCollection(IEnumerable<Calendar> calendars)
	{
		var stopwatch = Stopwatch.StartNew();
		foreach (var calendar in calendars)
		{
			var badItemsNumberInThisFolder = 0;
			try
			{
				_logAction?.Invoke($"Calendar '{calendar.Name}' start processing", LogActionSeverity.Info);

				stopwatch.Restart();
				// This is the same prefixed key that AddProcessedFolder writes below. A calendar
				// recorded on an earlier pass is skipped whole and is logged with count 0.
				if (!_processStateHash.Contains($"{CalendarIdPrefix}{calendar.Id}"))
				{
					string folderIdFromPst;
					// The folder lookup shares the lock with PST writes, so it never runs during a
					// write from another thread.
					lock (_pstLockObject)
					{
						folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder,
							_allFoldersForPst, new EwsFolder
							{
								DisplayName = calendar.Name,
								FolderClass = CalendarFolderClass,
								ParentFolderId = null,
							});
					}

					// The calendar is marked done only after all its events have been handled. If
					// an exception occurs in between, the calendar stays unmarked, and the next
					// pass revisits it and skips saved events by id.
					badItemsNumberInThisFolder = ProcessCalendarEvents(folderIdFromPst, calendar);
					_pstWritingQuery.AddProcessedFolder($"{CalendarIdPrefix}{calendar.Id}");
				}

				stopwatch.Stop();
				_logAction?.Invoke($"Calendar '{calendar.Name}' is PROCESSED: " +
					$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; count={badItemsNumberInThisFolder}", LogActionSeverity.Info);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				stopwatch.Stop();
				var exceptionTypes = GetExceptionTypeWithInner(exception);
				_logAction?.Invoke($"FoldersLevel: {exception.Message}. {exceptionTypes}", LogActionSeverity.Warning);
				// A folder-level failure stops the remaining calendars and propagates out of the
				// pass, which the export loop may then retry.
				throw;
			}
		}

		stopwatch.Reset();
	}

	private int ProcessCalendarEvents(string folderIdFromPst, Calendar calendar)
	{
		// All events of the calendar come from one request result; unlike mail, there is no paging
		// here.
		var eventsCollection = _requestsLimiter.RunRequest(() =>
			graphClientMail.GetCalendarEventsAsync(_processMailboxOptions.SmtpAddress, calendar.Id));

		var badItemsNumberInThisFolder = 0;
		foreach (var calendarEvent in eventsCollection)
		{
			// The count includes successful events and is used only for logging.
			ProcessCalendarEvent(folderIdFromPst, calendar, calendarEvent);
			badItemsNumberInThisFolder += 1;
		}

		return badItemsNumberInThisFolder;
	}

	private void ProcessCalendarEvent(string folderIdFromPst, Calendar calendar, Event calendarEvent)
	{
		var folderName = $"'{calendar.Name}'";
		try
		{
			_taskManager.InterruptionPoint(folderName);

			// Events are checked by their bare id, with no prefix, matching the MessageId queued
			// in SaveCalendarEventToPst.
			if (!_processStateHash.Contains(calendarEvent.Id))
			{
				SaveCalendarEventToPst(folderIdFromPst, calendarEvent);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			// The counter is raised before ProcessArchivingException. For a PST write failure that
			// method rethrows, so such an event is both counted and ends the pass.
			_badItemsNumber++;
			ProcessArchivingException(exception);
			_logAction?.Invoke($"#WARNING#1.ItemLevel:IPM.Appointment" +
				$":{calendarEvent.Subject}:{exception.Message}", LogActionSeverity.Warning);
		}
	}

	private void SaveCalendarEventToPst(string folderIdFromPst, Event calendarEvent)
	{
		using var mapiCalendarEvent = GetMapiCalendarEvent(calendarEvent);
		using var memoryStream = new MemoryStream();
		// The MSG bytes are copied out with ToArray below, before both using variables are
		// disposed at the end of the method.
		mapiCalendarEvent.Save(memoryStream, Aspose.Email.Calendar.AppointmentSaveFormat.Msg);

		_pstWritingQuery.WriteToPst(new MessageForSavingToPst
		{
			FolderId = folderIdFromPst,
			SendingState = false,
			Message = memoryStream.ToArray(),
			FolderClass = CalendarFolderClass,
			MessageClass = CalendarEventClass,
			MessageId = calendarEvent.Id
		}, _pstLockObject, _logAction);
	}

	private MapiCalendar GetMapiCalendarEvent(Event calendarEvent)
	{
		var mapiCalendarEvent = new MapiCalendar
		{
			Subject = calendarEvent.Subject,
			Location = calendarEvent.Location?.DisplayName,
			StartDate = calendarEvent.Start.ToDateTime(),
			EndDate = calendarEvent.End.ToDateTime(),
		};

		if (calendarEvent.Body != null)
		{
			// The body is always stored as HTML, whatever content type Graph reports for it.
			mapiCalendarEvent.SetBodyContent(calendarEvent.Body?.Content, BodyContentType.Html);
		}

		// The "is true" test maps a null Graph flag to false.
		mapiCalendarEvent.IsAllDay = calendarEvent.IsAllDay is true;
		mapiCalendarEvent.ReminderSet = calendarEvent.IsReminderOn is true;
		// A missing reminder offset becomes 0 minutes.
		mapiCalendarEvent.ReminderDelta = calendarEvent.ReminderMinutesBeforeStart ?? 0;

		SetAttendees(calendarEvent, mapiCalendarEvent);
		SetEventProperties(calendarEvent, mapiCalendarEvent);
		// Loading attachments makes an extra Graph request only when the event reports that it has
		// attachments.
		LoadAttachments(calendarEvent, mapiCalendarEvent);

		// The recurrence object is set only when the event has a recurrence pattern.
		var recurrencePattern = CreateMapiRecurrence(calendarEvent.Recurrence);
		if (recurrencePattern != null)
		{
			mapiCalendarEvent.Recurrence = new MapiCalendarEventRecurrence
			{
				RecurrencePattern = recurrencePattern,
			};
		}

		return mapiCalendarEvent;
	}

	private static void SetEventProperties(Event calendarEvent, MapiPropertyContainer mapiCalendarEvent)
	{
		// Nothing is written when the organizer or its email address is null. The name and the
		// address are then set independently, so either one can be present without the other.
		if (calendarEvent.Organizer?.EmailAddress != null)
		{
			var organizerName = calendarEvent.Organizer.EmailAddress.Name;
			if (organizerName != null)
			{
				// The organizer is stored in the sender, sent-representing and creator name
				// properties, encoded as UTF-16, to match the _W property tags.
				mapiCalendarEvent.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_NAME_W, Encoding.Unicode.GetBytes(organizerName)));
				mapiCalendarEvent.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_NAME_W, Encoding.Unicode.GetBytes(organizerName)));
				mapiCalendarEvent.SetProperty(new MapiProperty(MapiPropertyTag.PR_CREATOR_NAME_W, Encoding.Unicode.GetBytes(organizerName)));
			}

			var organizerAddress = calendarEvent.Organizer.EmailAddress.Address;
			if (organizerAddress != null)
			{
				mapiCalendarEvent.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(organizerAddress)));
				mapiCalendarEvent.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(organizerAddress)));
			}
		}
	}

	private static void SetAttendees(Event calendarEvent, MapiCalendar mapiCalendarEvent)
	{
		// Attendees with no email address are dropped, and every remaining attendee is added as a
		// To recipient.
		var recipients = new MapiRecipientCollection();
		if (calendarEvent.Attendees != null)
		{
			foreach (var emailAddress in calendarEvent.Attendees.Select(a => a.EmailAddress))
			{
				if (emailAddress != null)
				{
					recipients.Add(emailAddress.Address, emailAddress.Name, MapiRecipientType.MAPI_TO);
				}
			}

			var attendees = new MapiCalendarAttendees { AppointmentRecipients = recipients };
			foreach (var recipient in attendees.AppointmentRecipients)
			{
				// Every attendee is written with tentative status, since responses are not read.
				recipient.RecipientTrackStatus = MapiRecipientTrackStatus.Tentative;
			}

			mapiCalendarEvent.Attendees = attendees;
		}
	}

	private void LoadAttachments(Event calendarEvent, MapiCalendar mapiCalendarEvent)
	{
		// A null HasAttachments counts as false, so no request is made.
		if (calendarEvent.HasAttachments is not true)
		{
			return;
		}

		var attachments = _requestsLimiter.RunRequest(() =>
			graphClientMail.GetEventAttachmentsAsync(_processMailboxOptions.SmtpAddress, calendarEvent.Id));
		foreach (var attachment in attachments)
		{
			try
			{
				// Non-file attachments are logged but, unlike mail, not counted as bad items.
				if (attachment is FileAttachment fileAttachment)
				{
					var content = fileAttachment.ContentBytes;
					// The bytes come straight from the attachment list response; there is no
					// second per-attachment request as there is for tasks.
					mapiCalendarEvent.Attachments.Add(attachment.Name, content);
				}
				else
				{
					_logAction?.Invoke(
						$"#WARNING#2.ItemLevel: " +
						$":{CalendarEventClass}:{calendarEvent.Subject}:not processed attachment='{attachment.Name}'" +
						$":{attachment.GetType().Name}:{attachment.ContentType}", LogActionSeverity.Warning);
				}
			}
			catch (Exception)
			{
				_logAction?.Invoke($"{calendarEvent.Subject}. '{attachment.Name}' is missing.", LogActionSeverity.Warning);
			}
		}
	}
}
