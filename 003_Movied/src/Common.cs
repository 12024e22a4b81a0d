/*
 * Gathers the program's static helpers: empty-tolerant checks for values, strings, dates,
 * collections and bit flags; culture-aware name comparison; text shaping for display, HTML links
 * and escapes; clipboard and download wrappers; window placement that cycles a form between its
 * owner, the main form and the screen; check box state packing; and message dialogs built on
 * InfoForm and AppConfig. Many helpers return null, zero, false or the input unchanged on empty
 * input instead of throwing, and the clipboard and download wrappers swallow exceptions. Shared
 * state lives in a few static fields: the RemoveEmptyChars switch read by ReplaceEmpty and name
 * comparison, the list of created tool tips that SetToolTips reconfigures, modifier-key overrides,
 * and extension lists that the static constructor fills once from the registry before any member
 * is used.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;
using Microsoft.Win32;

/// <summary>
/// Different Functions
/// </summary>
public static class Common {

	/// <summary>
	/// Character length of 10:00 in the current culture's short time format, which has a two-digit
	/// hour; ToShortString pads shorter time strings with a leading "0", so 9:05 becomes 09:05
	/// where the format writes a one-digit hour.
	/// </summary>
	private static readonly int longTime = (DateTime.Today + TimeSpan.FromHours(10)).ToShortTimeString().Length;

	/// <summary>
	/// Invariant-culture comparer behind the option-based name, prefix, suffix and index searches,
	/// so their results do not depend on the user's culture.
	/// </summary>
	private static CompareInfo InvariantCompare = CultureInfo.InvariantCulture.CompareInfo;

	/// <summary>
	/// Shared switch read by ReplaceEmpty: while false, ReplaceEmpty and RemoveEmpty only trim;
	/// ReplaceAllEmpty sets it to true for a single call and then sets it to false.
	/// </summary>
	public static bool RemoveEmptyChars = false;

	/// <summary>
	/// Every tool tip made by CreateToolTip is kept here so SetToolTips can reapply the current
	/// AppConfig tip options to all of them.
	/// </summary>
	private static ArrayList toolTips = new ArrayList();
	/// <summary>
	/// Flags that code can set to make IsAlt, IsShift and IsControl report a key as held even when
	/// the keyboard does not.
	/// </summary>
	public static bool isAlt, isShift, isControl;

	/// <summary>
	/// Lower-case extensions without the dot, filled once by the static constructor from registry
	/// keys: all qualifying ones here, and those whose PerceivedType is image or video in the next
	/// two fields.
	/// </summary>
	private static string[] wholeExtensions;
	private static string[] imageExtensions;
	private static string[] videoExtensions;

	#region Callbacks & Errors
	
	/// <summary>
	/// Invokes the delegate only when one is given, so callers can pass null to mean no
	/// notification; the two overloads below do the same with one argument.
	/// </summary>
	public static void Callback(EventCallback callback) {
		if (callback != null) {
			callback();
		}
	}
	
	public static void Callback(NamedCallback callback, string name) {
		if (callback != null) {
			callback(name);
		}
	}
	
	public static void Callback(StateCallback callback, object send) {
		if (callback != null) {
			callback(send);
		}
	}

	#endregion

	#region Fast Validations

	// All these functions are introduced to avoid future uncertainty

	/// <summary>
	/// Checks item for not being null, DBNull or any empty value
	/// </summary>
	public static bool NotEmpty(object data) {
		// The local only carries the runtime type into the overload below; null and DBNull are
		// rejected first, so GetType is never called on null.
		Type type;
		return data != null && data != DBNull.Value && NotEmpty(data, (type = data.GetType()));
	}

	/// <summary>
	/// Checks item for not being null, DBNull or any empty value
	/// </summary>
	public static bool NotEmpty(object data, Type type) {
		// Compares against the type's default from GetEmptyData; for an unlisted type that default
		// is null, so any non-null value of it, such as a Color or an enum value, counts as not
		// empty.
		return data != null && !Object.Equals(data, GetEmptyData(type));
	}

	/// <summary>
	/// Returns the base value of the supported type when empty
	/// </summary>
	public static object GetEmptyData(Type type) {
		// Each supported type maps to a boxed zero of exactly that type, because Object.Equals on
		// boxed values needs matching types: a boxed int 0 does not equal a boxed long 0L.
		if (type == typeof(string)) {
			return "";
		} else if (type == typeof(int)) {
			return 0;
		} else if (type == typeof(long)) {
			return 0L;
		} else if (type == typeof(decimal)) {
			return 0m;
		} else if (type == typeof(double)) {
			return 0d;
		} else if (type == typeof(float)) {
			return 0f;
		} else if (type == typeof(bool)) {
			return false;
		} else if (type == typeof(byte)) {
			return (byte)0;
		} else if (type == typeof(short)) {
			return (short)0;
		} else if (type == typeof(uint)) {
			return (uint)0;
		} else if (type == typeof(DateTime)) {
			// DateTime.MinValue is the empty date here, while IsEmpty(DateTime) also treats
			// MaxValue as empty.
			return DateTime.MinValue;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Checks 2 items for common Empty state, or the same value
	/// </summary>
	public static bool TheSame(object item_1, object item_2) {
		// Emptiness follows NotEmpty(object), so null, DBNull, "" and 0 all share one empty state:
		// TheSame(null, "") and TheSame(0, DBNull.Value) are both true.
		bool notEmpty1 = NotEmpty(item_1);
		bool notEmpty2 = NotEmpty(item_2);
		if (!notEmpty1 && !notEmpty2) {
			return true;
		}
		else if (notEmpty1 != notEmpty2) {
			return false;
		}
		// Both sides are non-empty here; Object.Equals compares value and type, so 1 and 1L
		// differ.
		return Object.Equals(item_1, item_2);
	}

	/// <summary>
	/// Gets inner boolean value or returns false
	/// </summary>
	public static bool GetBoolean(object data) {
		bool result;
		Common.GetBoolean(data, out result);
		return result;
	}

	/// <summary>
	/// Gets inner boolean value or returns false
	/// </summary>
	/// <param name="item">Output true or false</param>
	public static bool GetBoolean(object data, out bool item) {
		// Only a boxed bool counts; the string "true" or the number 1 give a false item with a
		// false return value, so callers can tell a missing value from a stored false.
		bool result = data != null && data is bool;
		item = result && (bool)data;
		return result;
	}

	/// <summary>
	/// Current time of day, rounded to minutes
	/// </summary>
	public static TimeSpan TimeOfDay {
		get {
			// Uses the rounding overload, so 10:29:45 becomes 10:30 and the seconds are dropped.
			return ShortTime(DateTime.Now.TimeOfDay);
		}
	}

	/// <summary>
	/// Returns week day by local culture rule
	/// </summary>
	public static string Weekday(DateTime date) {
		// The dddd format gives the culture's day name, which some cultures write in lower case,
		// for example French lundi; Capitalize raises its first letter.
		return Capitalize(date.ToString("dddd"));
	}

	public static bool IsEmpty(DateTime date) {
		// Both extremes mean no date; MaxDate, MinDate and the string formatters below rely on
		// this.
		return date == DateTime.MinValue || date == DateTime.MaxValue;
	}

	public static DateTime GetInTime(int msecs) {
		return DateTime.Now + TimeSpan.FromMilliseconds(msecs);
	}

	public static DateTime MaxDate(DateTime a, DateTime b) {
		// An empty a always yields b, so MaxDate(MinValue, x) is x; otherwise the later of the
		// two, with a tie giving b.
		return IsEmpty(a) || a <= b ? b : a;
	}

	public static DateTime MinDate(DateTime a, DateTime b) {
		// Mirrors MaxDate: an empty a yields b, otherwise the earlier of the two dates.
		return IsEmpty(a) || a >= b ? b : a;
	}

	public static TimeSpan ShortTime(TimeSpan timeSpan) {
		return ShortTime(timeSpan, false, false);
	}

	/// <summary>
	/// Returns current date and time, seconds are rounded to minutes unless required
	/// </summary>
	public static DateTime ShortNow(bool seconds) {
		// Passes seconds as the full flag: true keeps the seconds unrounded, false rounds them
		// into the minute.
		return ShortDateTime(DateTime.Now, seconds);
	}

	/// <summary>
	/// Removes seconds after rounding to minute
	/// </summary>
	/// <param name="full">Seconds are kept without rounding</param>
	/// <param name="round">Minutes are rounded to 5 minutes</param>
	public static TimeSpan ShortTime(TimeSpan timeSpan, bool full, bool round) {
		// Only the Hours, Minutes and Seconds components are read, so days and milliseconds of the
		// input are lost.
		int minutes = timeSpan.Minutes;
		int hours = timeSpan.Hours;
		int seconds = timeSpan.Seconds;

		if (!full) {
			// Thirty seconds or more round up: 10:29:30 becomes 10:30, while 10:29:29 stays 10:29.
			if (seconds > 29) {
				minutes++;
			}
			if (round) {
				// Rounds to the nearest multiple of 5: 32 gives (34 / 5) * 5 = 30, 33 gives 35,
				// and 58 gives 60, which the carry below turns into the next hour.
				minutes = ((minutes + 2) / 5) * 5;
			}
			// Carries a rounded-up 60 into the hour; at 23:59:45 the hour becomes 24 and the
			// result is a TimeSpan of one whole day.
			if (minutes > 59) {
				hours++;
				minutes = 0;
			}
		}

		return new TimeSpan(hours, minutes, full ? seconds : 0);
	}

	public static DateTime ShortDateTime(DateTime dateTime, bool seconds) {
		// Adds the rounded time to midnight of the same date, so 23:59:45 with seconds false
		// yields 00:00 of the next day.
		return dateTime.Date + ShortTime(dateTime.TimeOfDay, seconds, false);
	}

	public static string ToShortString(DateTime dateTime) {
		// Empty dates give null so AddNext-based callers drop them instead of printing an extreme
		// date.
		if (IsEmpty(dateTime)) {
			return null;
		}

		// A time of exactly midnight yields null here, and Spaced then returns the date alone.
		string time = ToShortTimeString(dateTime);

		// Pads a time shorter than the 10:00 length with a leading zero so one-digit hours line up
		// with two-digit ones.
		return Common.Spaced(
			dateTime.ToShortDateString(),
			time == null || time.Length >= longTime ? time : "0" + time);
	}

	public static string ToShortTimeString(DateTime dateTime) {
		// Exactly midnight counts as a date without a time of day and yields null.
		return
			dateTime.TimeOfDay != TimeSpan.Zero
			? dateTime.ToShortTimeString()
			: null;
	}

	public static string ToLongDateString(DateTime dateTime) {
		return ToDateString(dateTime, true);
	}

	public static string ToShortDateString(DateTime dateTime) {
		return ToDateString(dateTime, false);
	}

	public static string ToDateString(DateTime dateTime, bool longForm) {
		// MinValue and MaxValue give null rather than a formatted extreme date.
		if (!IsEmpty(dateTime)) {
			return longForm ? dateTime.ToLongDateString() : dateTime.ToShortDateString();
		} else {
			return null;
		}
	}
	
	#endregion Dates and Times

	#region IDisposable

	public static void Dispose(object item) {
		// Null and objects that are not IDisposable are ignored, which lets finally blocks pass
		// locals that may never have been assigned.
		IDisposable disposable = item as IDisposable;
		if (disposable != null) {
			disposable.Dispose();
		}
	}

	#endregion IDisposable

	#region Cursors

	public static void SetWaitCursor() {
		Cursor.Current = Cursors.WaitCursor;
	}

	#endregion Cursors
	#region Arrays

	public static bool HasIn(Array array, object item) {
		// Array.IndexOf compares with Equals, so a boxed value matches an equal boxed value; a
		// null array gives false.
		return array != null && Array.IndexOf(array, item) >= 0;
	}

	#endregion Arrays

	#region Files and URLs

	public static string CombinePath(string path, string subFolder_1, string subFolder_2) {
		// Path.Combine discards earlier parts when a later part is rooted, so an absolute
		// subFolder_2 replaces the whole result.
		return Path.Combine(Path.Combine(path, subFolder_1), subFolder_2);
	}

	/// <summary>
	/// Puts newName in the folder of oldPath, e.g. C:\Films\old.jpg with new.jpg gives
	/// C:\Films\new.jpg.
	/// </summary>
	public static string InSameFolder(string oldPath, string newName) {
		string fullName = Path.GetDirectoryName(oldPath);
		return Path.Combine(IfEmpty(fullName, oldPath), newName);
	}

	/// <summary>
	/// Checks same paths by removing empty spaces around
	/// </summary>
	public static bool SamePaths(string source, string target) {
		return SameNames(NextString(source), NextString(target));
	}

	/// <summary>
	/// Downloads a string from web path
	/// </summary>
	/// <param name="timeout">Timeout for web request</param>
	/// <param name="kind">
	/// Bit 1: asks to read again when no data was received
	/// </param>
	public static string DownloadString(string path, int timeout, int kind) {
		// Empty paths return null without any network call.
		if (IsEmpty(path)) {
			return null;
		}
		else {
			string result = null;
			WebResponse response = null;
			Stream stream = null;
			StreamReader reader = null;
			try {
				WebRequest request = WebRequest.Create(Common.GetFullUrl(path));
				request.Timeout = timeout;

				response = request.GetResponse();
				// When the response URI gained a trailing slash the request URI lacked, the user
				// gets the InvalidUri message and the timeout used for reading the body below is
				// doubled.
				if (EndsWith(request.RequestUri.AbsoluteUri, '/') == false && EndsWith(response.ResponseUri.AbsoluteUri, '/')) {
					ShowInfo("InvalidUri");
					timeout *= 2;
				}

				stream = response.GetResponseStream();
				reader = new StreamReader(stream);
				// ReadTimeout is set on the stream separately, because WebRequest.Timeout covers
				// getting the response, not reading its body.
				stream.ReadTimeout = timeout;

				// Any failure from creating the request to reading leaves result null; the empty
				// catch swallows it and the finally disposes whatever was opened, in reverse order
				// of creation.
				result = reader.ReadToEnd();
			}
			catch { }
			finally {
				Dispose(reader);
				Dispose(stream);
				Dispose(response);
			}

			// Bit 1 of kind allows one retry after the user agrees: the retry drops the
			// "&tomatoes=true" query part, waits 2000 ms longer and clears bit 1 with kind & 254,
			// so the question is never asked twice.
			if ((kind & 1) != 0 && result == null && Common.AskFor("DataMissed")) {
				return DownloadString(path.Replace("&tomatoes=true", ""), timeout + 2000, kind & 254);
			}

			return result;
		}
	}

	#endregion Files and URLs
	#region Clipboard

	public static void SetToClipboard(char chr) {
		// Puts the one-character string on the clipboard.
		SetToClipboard(Common.GetString(chr));
	}

	public static void SetToClipboard(Color color) {
		// Colors that Colors.IsEmpty reports as empty leave the clipboard untouched.
		if (!Colors.IsEmpty(color)) {
			SetToClipboard(Colors.ToString(color));
		}
	}

	public static void ClearClipboard() {
		// Clipboard calls can throw, for instance while another process holds the clipboard; the
		// error is ignored here, and the readers below return null or '\0' instead.
		try {
			Clipboard.Clear();
		}
		catch {
		}
	}

	public static char CharFromClipboard() {
		try {
			string chars = Clipboard.ContainsText() ? Clipboard.GetText() : null;
			// Only a clipboard text of exactly one character is returned; longer, empty or missing
			// text gives '\0'.
			return Length(chars) == 1 ? From(chars) : '\0';
		}
		catch {
			return '\0';
		}
	}

	public static Image ImageFromClipboard() {
		try {
			return Clipboard.ContainsImage() ? Clipboard.GetImage() : null;
		}
		catch {
			return null;
		}
	}

	public static StringCollection FilesFromClipboard() {
		try {
			return Clipboard.ContainsFileDropList() ? Clipboard.GetFileDropList() : null;
		}
		catch {
			return null;
		}
	}

	public static bool SetToClipboard(string text) {
		// Returns false for empty text without touching the clipboard and false when SetText
		// throws, true only when it returned.
		if (Common.IsEmpty(text)) {
			return false;
		}
		else {
			try {
				Clipboard.SetText(text);
				return true;
			}
			catch {
				return false;
			}
		}
	}

	public static void SetToClipboard(Image image) {
		if (image != null) {
			try {
				Clipboard.SetImage(image);
			}
			catch {
			}
		}
	}

	public static void SetToClipboard(StringCollection files) {
		try {
			// The collection is passed on as it is; any exception from the clipboard is ignored.
			Clipboard.SetFileDropList(files);
		}
		catch {
		}
	}

	public static string[] DroppedPaths(DragEventArgs ea) {
		// Returns null when the drag carries something other than files, so callers check for null
		// before iterating.
		return
			ea.Data.GetDataPresent(DataFormats.FileDrop)
			? (string[])ea.Data.GetData(DataFormats.FileDrop)
			: null;
	}

	#endregion Clipboard
	#region Bit Flags

	public static bool HasFlag(int flags, int itemID) {
		// Item IDs are 1-based: ID 1 is bit 0 and ID 3 is bit 2; zero and negative IDs never
		// match.
		return itemID > 0 && HasBit(flags, unchecked(itemID - 1));
	}

	public static int SetFlag(int flags, int itemID) {
		// SetFlag(0, 3) gives 4; zero or negative IDs return flags unchanged.
		return itemID > 0 ? SetBit(flags, unchecked(itemID - 1), true) : flags;
	}

	public static bool HasBit(byte flags, int index) {
		return HasBit((int)flags, index);
	}

	public static bool HasBit(int flags, int index) {
		// index is used directly as the shift count: HasBit(5, 2) is true because 5 is binary 101.
		return (flags & (1 << index)) != 0;
	}

	public static byte SetBit(byte flags, int index, bool yes) {
		return (byte)SetBit((int)flags, index, yes);
	}

	public static int SetBit(int flags, int index, bool yes) {
		// SetBit(5, 0, false) gives 4 and SetBit(4, 1, true) gives 6.
		return yes ? (flags | (1 << index)) : (flags & ~(1 << index));
	}

	#endregion Bit Flags
	#region Form and display

	public static string GetSaveName(Form form) {
		// Name for saved settings: the form's name joined to its owner's with "-", e.g. Edit-Main,
		// or just Edit when there is no owner.
		return AddNext(GetFormName(form), GetFormName(form.Owner), "-");
	}

	public static string GetFormName(Form form) {
		// Falls back to the type name when the designer Name is empty; a null form gives null,
		// which AddNext skips.
		return form == null ? null : IfEmpty(form.Name, form.GetType().Name);
	}

	public static Rectangle InBounds(Form form, Rectangle rect, bool client) {
		// Adjusts only when Program.NextWindows is set and the form has a border; otherwise rect
		// comes back unchanged.
		if (Program.NextWindows && form.FormBorderStyle != FormBorderStyle.None) {

			// Border allowance: outer width minus client width minus 2. With width 816 and client
			// width 800 it is 14; client flips it to -14, giving width -14, height -7 and X +7,
			// while client false applies the opposite.
			int plus = form.Width - form.ClientSize.Width - 2;
			if (client) {
				plus *= -1;
			}

			rect.Width += plus;
			int half = plus / 2;
			rect.Height += half;
			rect.X -= half;
		}

		return rect;
	}

	public static Rectangle AlignIn(Form form, Form that) {
		// Aligning to itself, to null or to a hidden, minimized or maximized form falls back to
		// the screen's working area.
		if (that == form || !IsUsable(that)) {
			return SystemInformation.WorkingArea;
		}

		Rectangle rect0 = InBounds(form, form.Bounds, true);
		Rectangle rect1 = InBounds(that, that.Bounds, true);
		// Screen coordinates of the other form's client area, the part inside its border and
		// caption.
		Rectangle rect2 = that.RectangleToScreen(that.ClientRectangle);

		if (Program.NextWindows) {
			rect2.Height += 1;
			rect2.Inflate(1, 0);
		}

		// The client area is used only when this form fits inside it in both directions and
		// AppConfig.AlignInClient is on; otherwise the other form's bounds without border are
		// used.
		return
			rect0.Width <= rect1.Width && rect0.Height <= rect2.Height && AppConfig.AlignInClient
				? rect2 : rect1;
	}

	public static Rectangle TestBounds(Form form) {
		return TestBounds(form, form.Location);
	}

	public static Rectangle TestBounds(Form form, Point point) {
		// Clamps the form at the given point into the working area and also assigns the result to
		// form.Bounds; a form that is not visible and normal is left alone and Rectangle.Empty is
		// returned.
		return IsUsable(form)
			? form.Bounds = TestBounds(form, new Rectangle(point, form.Size), SystemInformation.WorkingArea)
			: Rectangle.Empty;
	}

	/// <summary>
	/// Always uses less or the same bounds in space of 'rect'
	/// </summary>
	/// <param name="test">Used for sizes</param>
	/// <param name="rect">Used for limits</param>
	public static Rectangle TestBounds(Form form, Rectangle test, Rectangle rect) {
		// An empty or non-positive size in either rectangle returns test unchanged.
		if (!IsEmpty(test) && !IsEmpty(rect)) {
			// The limits are widened by the border allowance so a form with a border can use the
			// full area.
			rect = InBounds(form, rect, false);

			// The order matters: the top-left is moved in first, the size is then cut to fit, and
			// only after that the right and bottom edges push the origin back. With limits
			// 0,0,1000,700 and test X 900 width 300, the width fits, the right edge 1200 exceeds
			// 1000, so X becomes 700.
			if (test.Top < rect.Top) {
				test.Y = rect.Top;
			}
			if (test.Left < rect.Left) {
				test.X = rect.Left;
			}
			if (test.Width > rect.Width) {
				test.Width = rect.Width;
			}
			if (test.Height > rect.Height) {
				test.Height = rect.Height;
			}
			if (test.Right > rect.Right) {
				test.X = rect.Right - test.Width;
			}
			if (test.Bottom > rect.Bottom) {
				test.Y = rect.Bottom - test.Height;
			}
		}
		return test;
	}

	/// <summary>
	/// Choose between owner and screen alignment, when usable parent form is present
	/// </summary>
	/// <returns>Owner, screen or no form (if there's a parent)</returns>
	public static Form AlignForm(Form form) {
		Form owner = form.Owner;
		// Program.TheForm is the candidate when the owner is missing or unusable.
		Form main = Program.TheForm;

		if (!IsUsable(owner)) {
			// A form never aligns to itself; null makes MoveInScreen use the working area.
			return form != main && IsUsable(main) ? main : null;
		}

		return owner;
	}

	public static void CenterForm(Form form) {
		CenterToForm(form, AlignForm(form));
	}

	public static void CenterToForm(Form form, Form that) {
		// Centers inside that form's area, or inside the working area when that is null.
		form.Bounds = MoveInScreen(form, OnScreen.Center, that);
	}

	public static void MoveInScreen(Form form, OnScreen edge) {
		// Each call moves the form to the next of three targets for the same edge: its owner, the
		// main form or the screen. The current bounds tell which target was used last.
		Form main = Program.TheForm;

		bool haveMain = IsUsable(main);
		Form owner = form.Owner;

		// An owner that is the main form is treated as no owner, so the cycle does not visit the
		// same target twice.
		if (owner == main) {
			owner = null;
		}

		var current = form.Bounds;
		// Candidate bounds for the edge relative to the screen, the main form and the owner; with
		// owner null, atOwn equals screen.
		var screen = MoveInScreen(form, edge, null);
		var atMain = MoveInScreen(form, edge, main);
		var atOwn = MoveInScreen(form, edge, owner);

		var atScr = current == atOwn && owner != null;
		var atMtm = current == atMain && haveMain;

		// With owner and main form: at the owner position go to main, at main go to screen,
		// otherwise to owner. With only a main form: at main go to screen, else to main. Without a
		// usable main form: at the owner position go to screen, else to atOwn, which is the screen
		// when there is no owner.
		form.Bounds = haveMain
			? owner != null
				? atScr ? atMain : atMtm ? screen : atOwn
				: atMtm ? screen : atMain
			: atScr ? screen : atOwn;
	}

	public static Rectangle MoveInScreen(Form form, OnScreen edge, Form that) {
		// This form without its border
		Rectangle rect0 = InBounds(form, form.Bounds, true);
		// Working area, or the other form without its border
		Rectangle rect1 = that == null ? SystemInformation.WorkingArea : InBounds(that, that.Bounds, true);
		// Area to align in
		Rectangle rect2 = AlignIn(form, that);

		// This form
		int formL = rect0.Left, formR = rect0.Right, formT = rect0.Top, formB = rect0.Bottom;
		// Outer limits
		int screenL = rect1.Left, screenR = rect1.Right, screenT = rect1.Top, screenB = rect1.Bottom;
		// Align area
		int parentL = rect2.Left, parentR = rect2.Right, parentT = rect2.Top, parentB = rect2.Bottom;
		// maxWidth and maxHeight are the left and top positions that put the form flush with the
		// right and bottom of the align area.
		int width = rect0.Width, height = rect0.Height;
		int maxWidth = parentR - width, maxHeight = parentB - height;

		switch (edge) {
		case OnScreen.Top:
			// When the form's top lies below the outer limits, its top is set to their bottom;
			// otherwise it goes to the top of the align area. Left, Right and Bottom below follow
			// the same pattern on their own sides.
			formT = formT > screenB ? screenB : parentT;
			break;
		case OnScreen.Left:
			formL = formL > screenR ? screenR : parentL;
			break;
		case OnScreen.Right:
			formL = (formR < screenL ? screenL : parentR) - width;
			break;
		case OnScreen.Bottom:
			formT = (formB < screenT ? screenT : parentB) - height;
			break;

		case OnScreen.LeftTop:
			formL = parentL;
			formT = parentT;
			break;
		case OnScreen.RightTop:
			formL = maxWidth;
			formT = parentT;
			break;
		case OnScreen.LeftBottom:
			formL = parentL;
			formT = maxHeight;
			break;
		case OnScreen.RightBottom:
			formL = maxWidth;
			formT = maxHeight;
			break;

		case OnScreen.Center:
			// Centers within the align area: with a parent from 100 to 900 and width 200, maxWidth
			// is 700 and formL is 100 + (700 - 100) / 2 = 400, leaving 200 on each side.
			formL = parentL + (maxWidth - parentL) / 2;
			formT = parentT + (maxHeight - parentT) / 2;
			break;
		}

		// Only the position changes; rect0 keeps its size without border until InBounds adds the
		// border back.
		rect0.X = formL;
		rect0.Y = formT;

		// Restores the form border
		return InBounds(form, rect0, false);
	}

	#endregion Form and size
	#region Cultures and Charsets

	public static string UserLanguage {
		get {
			// EnglishName has the form Language (Region), e.g. English (United States).
			return CultureInfo.CurrentCulture.EnglishName;
		}
	}

	/// <summary>
	/// Returns cuttent culture name from full name
	/// </summary>
	public static string UserLanguageName {
		get {
			return GetCultureName(UserLanguage);
		}
	}

	/// <summary>
	/// Returns culture name from full name
	/// </summary>
	public static string GetCultureName(string fullName) {
		// Cuts before the space that precedes '(': for English (United States) the index is 8 and
		// Substring keeps 7 characters, English. Names without '(' or starting with it come back
		// whole.
		int index = fullName.IndexOf('(');

		return index <= 0 ? fullName : Common.Substring(fullName, index - 1);
	}

	#endregion Cultures and Charsets
	#region Drawing

	/// <summary>
	/// Returns width of the control text in its font
	/// </summary>
	public static int GetStringWidth(Control control) {
		// Uses the control's own font and text.
		return GetStringWidth(control, control.Font, control.Text);
	}

	public static int GetStringWidth(Graphics grfx, Font font, string text, bool menu) {
		return GetSize(grfx, font, text, menu, Size.Empty).Width;
	}

	public static Size GetSize(Graphics grfx, Font font, string text, bool menu, Size plus) {
		// Empty text returns plus alone; for menu text single ampersands are removed first, since
		// they mark access keys and are not drawn. MeasureString's float size is rounded before
		// plus is added.
		return Common.IsEmpty(text) ? plus : Size.Round(grfx.MeasureString(menu ? Common.RemoveAmper(text) : text, font)) + plus;
	}

	/// <summary>
	/// Returns width of text using a control and its font
	/// </summary>
	public static int GetStringWidth(Control control, Font font, string text) {
		if (Common.IsEmpty(text)) {
			return 0;
		}

		// A temporary Graphics is created for the measurement and disposed right after.
		Graphics grfx = control.CreateGraphics();
		int result = GetStringWidth(grfx, font, text, false);
		grfx.Dispose();

		return result;
	}

	public static int SetCheckWidth(Control control) {
		Font font = control.Font;
		// Sizes a check box: text width plus one and a half font heights for the box and gap plus
		// 2 pixels, e.g. text 80 and font height 16 give 80 + 24 + 2 = 106. The new width is also
		// returned.
		return control.Width = GetStringWidth(control, font, control.Text) + font.Height * 3 / 2 + 2;
	}

	#endregion Drawing
	#region Text validation and compare

	/// <summary>
	/// Gets length of required string or 0
	/// </summary>
	public static int Length(string str) {
		return str == null ? 0 : str.Length;
	}

	/// <summary>
	/// Checks for null or empty string
	/// </summary>
	public static bool IsEmpty(string str) { return string.IsNullOrEmpty(str); }

	/// <summary>
	/// Checks on Empty and width and height
	/// </summary>
	public static bool IsEmpty(Rectangle rect) {
		// Treats a rectangle with zero or negative width or height as empty, which
		// Rectangle.IsEmpty alone does not, since it needs every field to be zero.
		return rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0;
	}

	/// <summary>
	/// Checks non-Empty for common values
	/// </summary>
	public static bool NotEmpty(string str) {
		// Placeholder texts count as empty too: "0", "-", "N/A" and anything ending in "- (-)".
		// This overload is chosen only when the argument is typed string; an object argument goes
		// to NotEmpty(object).
		return !IsEmpty(str) && str != "0" && str != "-" && str != "N/A" && !str.EndsWith("- (-)");
	}

	public static string IfEmpty(string s, string d) {
		// Returns d when s is null or empty, e.g. IfEmpty("", "Info") is Info.
		return IsEmpty(s) ? d : s;
	}

	public static int ItemsCount(ICollection list) {
		return list == null ? 0 : list.Count;
	}

	public static bool IsEmpty(ICollection list) {
		return ItemsCount(list) == 0;
	}

	public static bool ToSort(ICollection list) {
		// A list needs sorting only with two or more items.
		return ItemsCount(list) > 1;
	}

	public static string ToString(ICollection lines) {
		// Joins the items with Windows line breaks.
		return String.Join("\r\n", Arrays.ToStringArray(lines));
	}

	public static bool StringListIsEmpty(ICollection list) {
		// True for null, for an empty list and for a list holding only null or empty strings.
		if (list != null) {
			IEnumerator enumerator = list.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (!string.IsNullOrEmpty((string)enumerator.Current)) {
					return false;
				}
			}
		}
		return true;
	}

	public static object GetItem(IDictionary list, object name) {
		if (list == null || name == null) {
			return null;
		}

		// A null list or key gives null instead of an exception; a missing key gives whatever the
		// dictionary indexer returns.
		return list[name];
	}

	public static bool WithSameLength(string[] list, out int length, out int count) {

		length = 0;
		// count receives the item count, 0 for null, which returns false.
		if ((count = Common.ItemsCount(list)) == 0) {
			return false;
		}

		foreach (string item in list) {
			int len = Length(item);
			// The first non-empty item sets the expected length: "ab", "cd" gives true with length
			// 2, while "ab", "abc" gives false.
			if (length == 0) {
				length = len;
			}
			else
				if (len != length) {
					return false;
				}
		}

		return true;
	}

	/// <summary>
	/// Checks if both empty
	/// </summary>
	public static bool BothEmpty(string a, string b) {
		return IsEmpty(a) && IsEmpty(b);
	}

	/// <summary>
	/// Checks if both have same state
	/// </summary>
	public static bool SameEmpty(string a, string b) {
		return IsEmpty(a) == IsEmpty(b);
	}

	/// <summary>
	/// Checks if at least one is Empty
	/// </summary>
	public static bool HaveEmpty(string a, string b) {
		return IsEmpty(a) || IsEmpty(b);
	}

	// WithCulture: case insentive without diacritics and widths

	/// <summary>
	/// Checks names using partial options for full name
	/// </summary>
	public static bool TheSameName(string source, string target) {
		return TheSameName(source, target, false);
	}

	public static bool HasInString(string source, string target) {
		return HasInString(source, target, GetOptions(false));
	}

	public static bool HasAsPrefix(string source, string prefix) {
		return HasAsPrefix(source, prefix, GetOptions(false));
	}

	public static bool HasAsSuffix(string source, string suffix) {
		return HasAsSuffix(source, suffix, GetOptions(false));
	}

	public static bool SamePrefix(string a, string b, int count) {
		// Compares only the first count characters of each with the loose name rules.
		return Common.TheSameName(Substring(a, count), Substring(b, count));
	}

	public static bool SameNames(string source, string target) {

		// References
		if (ReferenceEquals(source, target)) {
			// The same reference, including both null, matches at once; then two empty strings
			// match. The three searches below open with the same steps.
			return true;
		}

		// Empties
		if (BothEmpty(source, target)) {
			return true;
		}
		// One empty and one non-empty never match; the rest compare trimmed values, ignoring case
		// under the current culture.
		if (SameEmpty(source, target) == false) {
			return false;
		}

		// Values
		return string.Compare(source.Trim(), target.Trim(), true) == 0;
	}

	/// <summary>
	/// Checks prefix with case insentive comparision after minimum valid length
	/// </summary>
	public static bool HasAsPrefix(string source, string prefix, int minLength) {
		// A prefix shorter than minLength never matches, e.g. with minLength 3 the prefix ab fails
		// even on abc.
		return Length(prefix) >= minLength && HasAsPrefix(source, prefix);
	}

	/// <summary>
	/// Checks names using partial or strict options for full name
	/// </summary>
	public static bool TheSameName(string source, string target, bool strict) {
		// strict switches to ordinal ignore-case; otherwise accents, kana type and width are
		// ignored as well.
		return TheSameName(source, target, GetOptions(strict));
	}

	public static bool HasInString(string source, string target, CompareOptions options) {

		// References
		if (ReferenceEquals(source, target)) {
			return true;
		}

		// Empties
		if (BothEmpty(source, target)) {
			return true;
		}
		// After the same empty checks, target is searched anywhere inside source with the given
		// options.
		if (SameEmpty(source, target) == false) {
			return false;
		}

		// Values
		return IndexOfItem(source, target, options) >= 0;
	}

	public static bool TheSameName(string source, string target, CompareOptions options) {

		// References
		if (ReferenceEquals(source, target)) {
			return true;
		}

		// Empties
		if (BothEmpty(source, target)) {
			return true;
		}
		if (SameEmpty(source, target) == false) {
			// Values pass through RemoveEmpty, which only trims while RemoveEmptyChars is false;
			// while it is true, every character that is not a letter, digit or in
			// AppConfig.DontRemove is dropped first, so Star Wars and Star-Wars would match.
			return false;
		}

		// Values
		return InvariantCompare.Compare(RemoveEmpty(source), RemoveEmpty(target), options) == 0;
	}

	public static bool HasAsPrefix(string source, string prefix, CompareOptions options) {

		// References
		if (ReferenceEquals(source, prefix)) {
			return true;
		}

		// Empties
		if (BothEmpty(source, prefix)) {
			return true;
		}
		if (SameEmpty(source, prefix) == false) {
			// Only source is trimmed; the prefix is matched as given, so a prefix with a leading
			// space must match spaces in the trimmed source.
			return false;
		}

		// Values
		return InvariantCompare.IsPrefix(Trim(source), prefix, options);
	}

	public static bool HasAsSuffix(string source, string suffix, CompareOptions options) {

		// References
		if (ReferenceEquals(source, suffix)) {
			return true;
		}

		// Empties
		if (BothEmpty(source, suffix)) {
			return true;
		}
		if (SameEmpty(source, suffix) == false) {
			// As with prefixes, only source is trimmed before the suffix test.
			return false;
		}

		// Values
		return InvariantCompare.IsSuffix(Trim(source), suffix, options);
	}

	private static CompareOptions GetOptions(bool strict) {
		// The loose form lets é match e and full-width letters match their normal forms, besides
		// ignoring case.
		return strict
			?
				CompareOptions.OrdinalIgnoreCase
			:
				CompareOptions.IgnoreCase
				| CompareOptions.IgnoreNonSpace
				| CompareOptions.IgnoreKanaType
				| CompareOptions.IgnoreWidth;
	}

	public static int IndexOfItem(string source, string item, bool strict) {
		return IndexOfItem(source, item, GetOptions(strict));
	}

	public static int IndexOfItem(string source, string item, CompareOptions options) {
		// Either side empty gives -1 without searching.
		return HaveEmpty(source, item) ? -1 : InvariantCompare.IndexOf(source, item, options);
	}

	public static bool HasInArray(string source, string[] finds, bool wholeWords, bool strict) {

		// An empty source never matches; each item is trimmed at its start only, and only its
		// first occurrence in source is checked.
		int sourceLength = Length(source);
		if (sourceLength != 0) {

			foreach (string item in finds) {

				// strict here means case-sensitive ordinal, unlike GetOptions(true), which ignores
				// case.
				int index = IndexOfItem(source, item.TrimStart(null), strict ? CompareOptions.Ordinal : CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreWidth);

				if (index >= 0) {
					int next = index + Length(item.TrimStart(null));
					// 'next' is counted with the trimmed item length.
					if (!wholeWords || (index == 0 || !char.IsLetterOrDigit(source, index - 1)) && (next == sourceLength || !char.IsLetterOrDigit(source, next))) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public static int IndexOfAny(string line, string chars, char prefix, int startIndex, out int charIndex) {
		// Finds the next prefix character that is directly followed by one of chars, returning the
		// prefix position and, in charIndex, which of chars followed; -1 when none. For line a%db,
		// prefix '%' and chars bd it returns 1 with charIndex 1.
		int index = 0, count = chars.Length;

		while ((startIndex = line.IndexOf(prefix, startIndex)) >= 0) {
			index = 0;

			// A prefix in the last position has no follower and is passed over.
			if (startIndex < LastIndex(line)) {
				for (; index < count && line[startIndex + 1] != chars[index]; index++) ;
				if (index < count) {
					break;
				}
			}

			startIndex++;
		}

		charIndex = index;

		return startIndex;
	}

	public static string RemoveSuffix(string source, params string[] items) {
		foreach (string item in items) {
			if (HasAsSuffix(source, item)) {
				// Cuts the length of the first matching suffix: RemoveSuffix("Movie.avi", ".avi",
				// ".mkv") gives Movie.
				return Substring(source, source.Length - item.Length);
			}
		}

		return source;
	}

	public static bool HasInString(string source, params string[] items) {
		foreach (string item in items) {
			// True when any item occurs in source under the loose options.
			if (HasInString(source, item)) {
				return true;
			}
		}

		return false;
	}

	public static bool HasAsPrefix(string s, string a, string b) {
		return HasAsPrefix(s, a) || HasAsPrefix(s, b);
	}

	// Equals

	public static bool IsThisName(string s, string a) {
		return InTheNames(s, null, a);
	}

	public static bool InTheNames(string s, string a, string b) {
		// Plain string equality with either name, so a null a or b matches a null s.
		return s == a || s == b;
	}

	public static bool InTheNames(string s, string a, string b, string c) {
		// The two overlapping pairs cover a, b and c.
		return InTheNames(s, a, b) || InTheNames(s, b, c);
	}

	public static bool InTheNames(string s, string a, string b, string c, string d) {
		return InTheNames(s, a, b) || InTheNames(s, c, d);
	}

	#endregion Text validation and compare
	#region Text changes and encoding

	public static string[] Trim(string[] items, bool toLower) {
		// Changes the given array in place and returns it; lower-casing uses the current culture.
		for (int i = 0; i < items.Length; i++) {
			string item = items[i].Trim();
			items[i] = toLower ? item.ToLower() : item;
		}

		return items;
	}

	/// <summary>
	/// Gets index of last char in required string or -1
	/// </summary>
	public static int LastIndex(string str) {
		// -1 for null or empty, so callers can use it as an index bound without a separate check.
		return Length(str) - 1;
	}

	/// <summary>
	/// Gets the first char in required string or zero char
	/// </summary>
	public static char From(string str) {
		// '\0' stands for no character, and StartsWith and EndsWith compare against it.
		return IsEmpty(str) ? '\0' : str[0];
	}

	/// <summary>
	/// Gets the last char in required string or zero char
	/// </summary>
	public static char Last(string str) {
		return IsEmpty(str) ? '\0' : str[LastIndex(str)];
	}

	/// <summary>
	/// Checks the last char to be required
	/// </summary>
	public static bool EndsWith(string str, char chr) {
		return Last(str) == chr;
	}

	/// <summary>
	/// Checks the first char to be required
	/// </summary>
	public static bool StartsWith(string str, char chr) {
		return From(str) == chr;
	}

	public static string[] Split(string s, char c) {
		return s.Split(new char[] { c });
	}

	/// <summary>
	/// Removes spaces around the string
	/// </summary>
	public static string Trim(string item) {
		return IsEmpty(item) ? item : item.Trim();
	}

	public static string GetString(char chr) {
		return new String(chr, 1);
	}

	/// <summary>
	/// Removes all spaces in the string
	/// </summary>
	public static string RemoveSpaces(string name) {
		return Remove(name, ' ');
	}

	public static string ReplaceQuotes(string item) {
		return Replace(item, '"', '\'');
	}

	/// <summary>
	/// Removes all specified chars in the string
	/// </summary>
	public static string Remove(string name, char chr) {
		// Removes every occurrence; null and "" are returned as they are.
		return IsEmpty(name) ? name : name.Replace(GetString(chr), "");
	}

	/// <summary>
	/// Replaces double spaces in the string
	/// </summary>
	public static string Remove2Spaces(string name) {
		if (!IsEmpty(name)) {
			// Repeats until no double space remains, so a run of four spaces ends up as one.
			while (name.Contains("  ")) {
				name = name.Replace("  ", " ");
			}
		}

		return name;
	}

	/// <summary>
	/// Removes ampersands from text if not doubled
	/// </summary>
	public static string RemoveAmper(string text) {
		// Doubled ampersands are first parked as a marker character, single ones are removed, then
		// the marker becomes a single &: A&&B becomes A&B and &File becomes File.
		return Remove(text.Replace("&&", '\x7f'.ToString()), '&').Replace('\x7f', '&');
	}

	/// <summary>
	/// Removes spaces, commas and dots
	/// </summary>
	public static string RemoveEmpty(string name) {
		// With the shared flag off this only trims; with it on, every character that is not a
		// letter, digit or in AppConfig.DontRemove is dropped.
		return ReplaceEmpty(name, (char)0);
	}

	public static string Replace(string str, char a, char b) {
		return IsEmpty(str) ? str : str.Replace(a, b);
	}

	/// <summary>
	/// Replaces all spaces to a specified char
	/// </summary>
	public static string ReplaceAllEmpty(string name, char chr) {
		if (!IsEmpty(name)) {
			// Turns the shared switch on only for this call and sets it to false afterwards.
			Common.RemoveEmptyChars = true;
			name = ReplaceEmpty(name, chr);
			Common.RemoveEmptyChars = false;
		}
		return name;
	}

	/// <summary>
	/// Replaces spaces, commas and dots with specified Char
	/// </summary>
	public static string ReplaceEmpty(string name, char byChr) {
		// Default path: with RemoveEmptyChars false the string is only trimmed and byChr is
		// ignored.
		if (!Common.RemoveEmptyChars) {
			return Trim(name);
		}
		if (IsEmpty(name)) {
			return name;
		}

		int count = Length(name);
		// Characters listed in AppConfig.DontRemove are kept like letters and digits.
		string dont = AppConfig.DontRemove;
		StringBuilder sb = new StringBuilder(count);

		for (int i = 0; i < count; i++) {
			var chr = name[i];
			if (char.IsLetterOrDigit(chr) || HasIn(dont, chr)) {
				sb.Append(name[i]);
				continue;
			}
			// A run of removed characters becomes one byChr and none is written at the start: "a,
			// b." with '_' gives a_b_, as long as ',', ' ' and '.' are not in DontRemove; with
			// byChr 0 they are simply dropped.
			if (byChr != 0) {
				int index = sb.Length - 1;
				if (index >= 0 && sb[index] != byChr) {
					sb.Append(byChr);
				}
			}
		}

		return sb.ToString();
	}

	/// <summary>
	/// Prepares a separator text for use inside a cell: commas become dots, semicolons become
	/// commas and tabs become spaces.
	/// </summary>
	public static string ForCell(string separator) {
		return
			separator
		.Replace(',', '.')
		.Replace(';', ',')
		.Replace('\t', ' ');
	}

	public static string ForCell(string item, string text, string separator, string replace) {
		// A null item stands for the first cell, which gets no leading separator.
		if (item != null) {
			item += separator;
		}

		if (!IsEmpty(text)) {
			// The separator inside text is replaced by replace, and tabs and line breaks are
			// flattened, so the value cannot split the row.
			item += Common.Remove(text.Replace(separator, replace).Replace('\t', ' ').Replace('\n', ' '), '\r');
		}

		return item;
	}

	public static int GetSize(int digits) {
		// Counts decimal digits: 12345 gives 5, 0 gives 1 and -45 gives 2, since integer division
		// truncates toward zero.
		int size = 1;

		while ((digits = digits / 10) != 0) {
			size++;
		}

		return size;
	}

	#endregion Text changes
	#region Files and URLs

	public static bool WrongPath(string path) {
		// True for a path that Paths.IsValidPath accepts but that has no file on disk.
		return Paths.IsValidPath(path, true) && !File.Exists(path);
	}

	public static bool IsFullUrl(string path) {
		if (IsEmpty(path)) {
			return false;
		}

		// A scheme separator must sit at index 1 to 6: in http: the colon is at 4, so the path
		// counts as a full URL, while text without a colon does not.
		int index = path.IndexOf(':');

		return index > 0 && index < 7;
	}

	/// <summary>
	/// Changes slashes to the web style
	/// </summary>
	public static string GetWebPath(string path) {
		return Common.Replace(path, '\\', '/');
	}

	public static string GetFullUrl(string path) {
		return Common.GetWebPath(
			IsEmpty(path) || IsFullUrl(path)
			? path
			: "http://" + path);
	}

	public static string GetUrlPath(string path) { return GetUrlPath(path, false); }

	public static string GetItemPart(string item, int part) {
		if (Common.IsEmpty(item)) {
			return null;
		}

		// Only the first '|' splits, and the parts lose the spaces next to it: "Title | more"
		// gives Title for part 0 and more for part 1, while an item without '|' has only part 0.
		int index = item.IndexOf('|');
		if (index < 0) {
			return part == 0 ? item : null;
		}

		return
			part != 0
			? item.Substring(index + 1).TrimStart(null)
			: Substring(item, index).TrimEnd(null);
	}

	/// <summary>
	/// Gets URI text when the path is not a valid file path
	/// </summary>
	public static string GetUrlPath(string path, bool absolute) {
		try {
			if (!IsEmpty(path)) {

				// Only the part before '|' is used as a path.
				path = GetItemPart(path, 0);
				if (!Paths.IsValidPath(path, true)) {
					// Text that is not a file path is normalized by UriBuilder, which adds the
					// http scheme when none is given; any exception leaves path as it stood at
					// that point.
					Uri uri = new UriBuilder(path).Uri;
					path = absolute ? uri.AbsoluteUri : uri.ToString();
				}
			}
		}
		catch { }

		return path;
	}

	#endregion Files and URLs
	#region Text by Culture

	public static string ToInvariant(string source) {
		Encoding ie = Encoding.Default;
		// Round trip through the system default encoding; characters it cannot hold come back as
		// '?'.
		string result = ie.GetString(ie.GetBytes(source));

		// Positions where the round trip produced '?' but the source had another character get the
		// source character back.
		if (Common.HasIn(result, '?')) {

			StringBuilder sb = new StringBuilder(result);

			for (int i = 0; i < result.Length; i++) {
				char c = source[i];
				if (result[i] == '?' && c != '?') {
					sb[i] = c;
				}
			}
			
			result = sb.ToString();
		}

		return result;
	}

	public static string NextWord(string source, int index) {
		// Returns the run of letters and digits starting at index: NextWord("abc def", 0) is abc,
		// and index 3 gives "".
		int i = index, count = Common.Length(source);
		while (i < count && char.IsLetterOrDigit(source, i)) {
			i++;
		}

		return source.Substring(index, i - index);
	}

	public static string Capitalize(string source) { return Capitalize(source, false); }

	public static string Capitalize(string source, bool findLetter) {
		// With findLetter the first letter after leading non-letters is raised, so "3 days"
		// becomes "3 Days"; without it only the first character is tried.
		int index = findLetter ? FirstLetter(source) : (Common.IsEmpty(source) ? -1 : 0);
		// Characters before index stay, the one at index is upper-cased in the current culture,
		// and the rest follow unchanged.
		return index >= 0 && char.IsLetter(source, index) && !char.IsUpper(source, index)
			? Common.Substring(source, index) + char.ToUpper(source[index]) + source.Substring(index + 1)
			: source;
	}

	/// <summary>
	/// Finds first letter by ignoring possible digits in the front
	/// </summary>
	public static int FirstLetter(string source) {
		if (Common.IsEmpty(source)) {
			return -1;
		}

		// Scans up to, but not including, the last character, and a scan that reaches that index
		// gives -1.
		int i = 0, count = Common.LastIndex(source);
		while (i < count && !char.IsLetter(source, i)) {
			i++;
		}

		return i >= count ? -1 : i;
	}

	#endregion Text by Culture
	#region Normalize quotes

	/// <summary>
	/// Normalizes name by removing spaces and quotes
	/// </summary>
	public static string Normalize(string name) {
		// Trims, strips one pair of enclosing quotes, trims again and collapses double spaces: '
		// "Star  Wars" ' becomes Star Wars.
		return Remove2Spaces(TrimSpacesQuotes(name));
	}

	public static string TrimSpacesQuotes(string str) {
		return Trim(TrimQuotes(Trim(str)));
	}

	/// <summary>
	/// Checks any single quote
	/// </summary>
	public static bool IsSingleQuote(char chr) {
		// Single-quote characters that can open a quotation, in contrast to IsEndingQuote.
		switch (chr) {
		case '\'':
		case '\x91':
		case '`':
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks any ending quote
	/// </summary>
	public static bool IsEndingQuote(char chr) {
		switch (chr) {
		case '\'':
		case '"':
		case '\x92':
		case '\x94':
		case '\xB4':
		case '\xBB':
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes quotes at the start and end (when exist)
	/// </summary>
	public static string TrimQuotes(string str) {
		// Needs at least two characters, so a lone quote is not treated as both ends.
		if (Common.Length(str) > 1) {
			char start = From(str), end = Last(str);
			// Only the listed opening and closing pairs count; a mismatch such as an opening
			// single quote with a closing double quote leaves the string as it is.
			if (
				(start == '\'' && end == '\'')
				|| (start == '"' && end == '"') // the same as &quot;
				|| (start == '`' && end == '\xB4')
				|| (start == '\x91' && end == '\x92')
				|| (start == '\x93' && end == '\x94')
				|| (start == '\xAB' && end == '\xBB')
			) {
				// Drops exactly one character from each end, so nested quotes stay.
				return NextString(PrevString(str));
			}
		}

		return str;
	}

	public static string Enclose(string str) { return Enclose(str, '"'); }

	public static string Enclose(string str, char chr) { return Enclose(str, chr, chr); }

	public static string Enclose(string str, char prev, char next) {
		bool empty = IsEmpty(str);
		// Each side is added only if missing: abc becomes "abc", abc" also becomes "abc", and an
		// empty string becomes "".
		if (empty || !EndsWith(str, next)) {
			str += next;
		}
		if (empty || !StartsWith(str, prev)) {
			str = prev + str;
		}

		return str;
	}

	public static string EnclosedSet(string name) {
		return " " + Common.EncloseName(name);
	}

	public static string InSquareSet(string item) {
		return " " + Common.SetInSquare(item);
	}

	public static string EncloseName(string name) {
		return EncloseName(name, '(', ')');
	}

	public static string SetInSquare(string name) {
		return EncloseName(name, '[', ']');
	}

	public static string EncloseName(string name, char prev, char next) {
		// Only the first character is checked: (x) and (x stay as they are, while x becomes (x).
		return IsEmpty(name) || StartsWith(name, prev) ? name : (prev + name + next);
	}

	#endregion Normalize quotes
	#region Multiple objects (2..)

	public static string ToString(object obj) {
		// Values that NotEmpty(object) treats as empty, such as null, "" or 0, turn into null so
		// the joining helpers skip them.
		return Common.NotEmpty(obj) ? obj.ToString() : null;
	}

	public static string Spaced(object prev, object next) {
		return AddNext(prev, next, " ");
	}

	public static string ForNext(object prev, object next) {
		return AddNext(prev, next, " : ");
	}

	public static string NextTip(object prev, object next) {
		return AddNext(prev, next, " | ");
	}

	public static string ForName(string prev, object next) {
		return AddNext(prev, next, ". ");
	}

	public static string AddNext(object prev, object next) {
		return AddNext(prev, next, ", ");
	}

	public static string NextSet(object prev, object next) {
		return AddNext(prev, next, "\r\n");
	}

	public static string NextAnd(object prev, object next) {
		return AddNext(prev, next, " \u2212 ");
	}

	public static string PlusSet(object prev, object next) {
		// Adds next in parentheses after prev: PlusSet("Alien", 1979) gives Alien (1979).
		return Spaced(prev, EncloseName(ToString(next)));
	}

	/// <summary>
	/// Get next object with space at the middle if both are not Empty
	/// </summary>
	public static string AddNext(this object obj1, object obj2, string plus) {
		// Declared as an extension on object, so obj.AddNext(other, sep) works too. Empty parts
		// drop out with their separator: AddNext("a", null, ", ") is a, AddNext(null, 0, ", ") is
		// null, and two present parts give a, b.
		string item1 = ToString(obj1);
		string item2 = ToString(obj2);

		return IsEmpty(item2) ? item1 : IsEmpty(item1) ? item2 : item1 + plus + item2;
	}

	#endregion Multipe objects (2..)
	#region Numbers, Unicode, Strings

	public static string GetEscapes(string text) {
		if (IsEmpty(text)) {
			return text;
		}

		StringBuilder result = null;
		int count, start, end, last;

		start = 0;
		end = 0;
		last = text.Length - 6;
		while (true) { // Unicode escapes
			start = text.IndexOf("\\u", start);
			if (start < 0 || start > last) {
				break;
			}
			if (start == 0 || text[start - 1] != '\\') {

				if (Int32.TryParse(
					text.Substring(start + 2, 4), NumberStyles.HexNumber, null, out count)) {

					if (result == null) {
						result = new StringBuilder();
					}
					result.Append(text.Substring(end, start - end));
					result.Append(Convert.ToChar(count));
					end = start + 6;
				}
			}

			start++;
		}
		if (result != null) {
			result.Append(text.Substring(end));
			text = result.ToString();
		}

		// Escaped \\t and \\n are parked with a marker first so the plain \t and \n replacements
		// do not touch them, then the marker becomes a single backslash again: \\n ends up as the
		// two characters \ and n.
		return text
			.Replace("\\\\t", "\u007Ft")
			.Replace("\\\\n", "\u007Fn")
			.Replace("\\t", "\t")
			.Replace("\\n", "\n")
			.Replace('\x7f', '\\');
	}

	public static string SetEscapes(string text) {
		// Reverses GetEscapes for tabs and newlines: existing \t and \n text gets an extra
		// backslash before real tabs and newlines become \t and \n, so the round trip restores the
		// original.
		return
			text
			.Replace("\\t", "\\\\t")
			.Replace("\\n", "\\\\n")
			.Replace("\t", "\\t")
			.Replace("\n", "\\n");
	}

	public static string[] GetArray(string a) {
		return new string[1] { a };
	}

	public static string[] GetArray(string a, string b) {
		return new string[2] { a, b };
	}

	public static string Join(string plus, params object[] objects) {
		string result = null;
		foreach (object item in objects) {
			// Empty objects are skipped along with their separator: Join(", ", "a", null, "b")
			// gives a, b.
			result = AddNext(result, item, plus);
		}
		return result;
	}

	/// <summary>
	/// Split text by next string inside brackets. ' or [] [] [] or ()()() or {}{}{} 
	/// </summary>
	public static string GetInBrackets(this string name, ref int startIndex, ref int leftIndex, bool round) {
		// round restricts the search to parentheses; otherwise the first of [, { or ( found is
		// used.
		return GetInChars(name, ref startIndex, ref leftIndex, round ? '(' : '\0');
	}

	public static string GetInChars(string text, ref int startIndex, ref int leftIndex, char leftChar) {

		// Negative start positions are clamped to 0.
		if (startIndex < 0) {
			startIndex = 0;
		}

		// Either required or either common
		leftIndex
			= startIndex >= text.Length ? -1
				: leftChar != 0
					? text.IndexOf(leftChar, startIndex)
					: text.IndexOfAny("[{(".ToCharArray(), startIndex);
		// No opening character at or after startIndex, or startIndex at or past the end, gives
		// null.
		if (leftIndex < 0) {
			return null; // none left
		}

		char leftItem = text[leftIndex];
		// Brackets map to their closing partner; any other opening character closes with itself,
		// as quotes do.
		char rightItem =
			leftItem == '[' ? ']' :
			leftItem == '{' ? '}' :
			leftItem == '(' ? ')' : leftItem;

		int start = leftIndex + 1;
		startIndex = start;

		// Finds the closing character after the opening one; when the closing character equals
		// leftChar, occurrences preceded by a backslash are skipped.
		do {
			startIndex = text.IndexOf(rightItem, startIndex) + 1;
			// ignore backslashed 
		} while (rightItem == leftChar && startIndex > 0 && text[startIndex - 2] == '\\');

		// Returns the text between and leaves startIndex just past the closing character for the
		// next call: for a [b] (c) from 0 it returns b with leftIndex 2 and startIndex 5. With no
		// closing character it returns "".
		return startIndex <= 0 ? "" : text.Substring(start, startIndex - start - 1);
	}

	/// <summary>
	/// Checks common Html signs on valid opens and closes
	/// </summary>
	public static bool IsValidHtmlText(string text, int count, bool withBrackets) {
		return IsValidHtmlText(ref text, count, withBrackets, false);
	}

	private static bool IsValidHtmlText(ref string text, int count, bool withBrackets, bool removeParts) {
		string str;
		int length = Common.Length(str = text);
		if (length == 0) {
			return false;
		}
		// A negative or too large count means the whole text.
		if (count < 0 || count > length) {
			count = length;
		}

		// Scans from count - 1 backwards, counting a '>' with no whitespace before it as a close
		// and a '<' with no whitespace after it as an open, so a < b is plain text.
		int left = count - 1, opens = 0, closes = 0, last = left;

		for (; left >= 0; left--) {

			char chr = str[left];
			if (chr == '>' && left != 0 && !char.IsWhiteSpace(str, left - 1)) {
				closes++;
				last = left;
			}
			if (chr == '<' && left != length - 1 && !char.IsWhiteSpace(str, left + 1)) {
				// Opens catching up with closes means a tag from here to the last counted '>' is
				// complete; with removeParts that span is cut from text. Scanning backwards keeps
				// the positions still to visit valid, since only text to their right is removed.
				if (++opens == closes) {
					// To close link instead
					if (removeParts) {
						text = text.Remove(left, last - left + 1);
					}
				}
			}
		}

		// Balanced tags make the text valid; withBrackets additionally requires at least one tag.
		return opens == closes && (!withBrackets || (opens != 0));
	}

	/// <summary>
	/// Removes HTML parts and adds '\n' for url links
	/// </summary>
	public static bool TextToHtml(string prev, int column, ref string text) {
		// Refuses when the text before column ends inside an unfinished tag.
		if (!IsValidHtmlText(prev, column, false)) {
			return false;
		}

		// From here on prev holds the text being converted; normal is its lower-case copy for
		// case-insensitive searches and is rebuilt after each insert.
		prev = text;

		string normal = prev.ToLower();
		int start = 0, stop = 0, last = prev.Length;

		do {
			// Links inside existing anchors are excluded
			if ((stop = normal.IndexOf("<a ", stop)) < 0 || normal.IndexOf("</a>", stop) < 0) {
				stop = last;
			}

			while (start < stop) { // start
				if ((start = normal.IndexOf("http", start)) < 0 || start > stop) {
					break;
				}

				int next = start + 1;

				if (start > 0) { // after index + 1
					char before = prev[start - 1];
					// URLs right after a quote are taken as attribute values or quoted text and
					// left alone.
					if (IsSingleQuote(before) || before == '"' || before == '\x93' || before == '\xAB') {
						start = next;
						continue;
					}
					// URLs inside an open tag are left alone as well.
					if (IsValidHtmlText(prev, start, false) == false) {
						start = next;
						continue;
					}
				}

				// The URL runs until whitespace or the next anchor.
				while (next < stop && !char.IsWhiteSpace(prev, next)) {
					next++;
				}

				// Positions after the insert shift by the added tag length, so stop, next and last
				// move with it.
				int add = InsertLink(ref prev, start, next, true);
				normal = prev.ToLower();
				stop += add;
				next += add;
				last += add;

				start = next;
			}

			// continue
			if (stop < last) {
				// Jumps past the closing </a> of the anchor that stopped the scan and continues
				// from there.
				stop = start = normal.IndexOf("</a>", stop) + 4;
			}

		} while (stop < last);

		// Replacing space with HTML entity of &nbsp;
		if (From(prev) == ' ') {
			// A leading space would collapse in HTML, so it becomes &nbsp;.
			prev = "&nbsp;" + NextString(prev);
		}

		// Line breaks become <br/>, and a space after a newline is kept as &nbsp;.
		text = prev
			.Replace("\n ", "\n&nbsp;") // nbsp besides escaped '\n'
			.Replace("\r\n", "<br/>")
			.Replace("\n", "<br/>");

		return true;
	}

	/// <summary>
	/// Inserts additional HTML tags for url link
	/// </summary>
	public static int InsertLink(ref string text, int prev, int next, bool auto) {
		// The href gets the URL completed by GetFullUrl, while the link text stays as typed.
		int count = next - prev;
		string first = string.Format("<a href=\"{0}\">", GetFullUrl(text.Substring(prev, count)));

		// The closing tag is inserted first so that prev still points at the start of the link
		// text.
		text = text.Insert(next, "</a>").Insert(prev, first);

		int firstLength = first.Length;
		// In auto mode returns the total added length, the opening tag plus 4 for </a>. Otherwise
		// returns a caret position just after the opening tag, or with an empty selection prev +
		// 9, the length of <a href=", which puts it inside the href quotes.
		return !auto ? prev + (count != 0 ? firstLength : 9) : firstLength + 4;
	}

	/// <summary>
	/// Returns StringFormat with Center vertical alignment and required horizontal alignment
	/// </summary>
	public static StringFormat GetStringFormat(bool center) {
		StringFormat format = new StringFormat();
		// Text is always centred vertically; horizontal centring is optional.
		format.LineAlignment = StringAlignment.Center;
		if (center) {
			format.Alignment = StringAlignment.Center;
		}
		return format;
	}

	// ratio: a / b

	public static int Scale(int x, int a, int b) {
		// x * a / b is computed in double and rounded half away from zero: Scale(5, 3, 2) is 7.5,
		// giving 8.
		return Convert.ToInt32(Math.Round((double)x * a / b, MidpointRounding.AwayFromZero));
	}

	/// <summary>
	/// Gets text with End ellipses, with different limitations
	/// </summary>
	public static string GetEllipses(Graphics grfx, Font font, string text, int maxWidth) {

		// Each pass removes any existing ellipsis plus one more character and appends '…', until
		// the text fits or is shorter than 5 characters: Hello World becomes Hello Worl…, then
		// Hello Wor…
		while (Common.GetStringWidth(grfx, font, text, false) > maxWidth) {

			int textLength = Length(text);
			if (textLength < 5) {
				break;
			}

			text = Substring(text, textLength - EllipsesEnd(text) - 1) + '…';
		}
		return text;
	}

	public static int EllipsesEnd(string text) {
		// Length of a trailing ellipsis: 3 for three dots, 1 for the single ellipsis character,
		// else 0.
		return
			string.IsNullOrEmpty(text) || !text.EndsWith("...")
			? EndsWith(text, '…') ? 1 : 0
			: 3;
	}

	public static string ShortText(string text, int count, int kind) {
		// Invalid links (when tag is required or not)
		if (kind != 0) {
			// For any kind but 0, complete tags are removed and double quotes become single ones
			// before cutting.
			IsValidHtmlText(ref text, -1, true, true);
			text = ReplaceQuotes(text);
		}

		// Short text
		int length = Common.Length(text);
		if (count >= length) {
			return text;
		}

		// kind 1 extends the cut to the end of the current word.
		if (kind == 1) { // word
			while (count < length && !char.IsWhiteSpace(text, count)) { // eat spaces
				count++;
			}
		}
		else { // item or line, if both fail then ','
			// kind 0 cuts after the next comma at or after count, other kinds before the next
			// carriage return; a missing mark makes count -1, or 0 for kind 0, and the text stays
			// whole.
			count = text.IndexOf(
				kind == 0 ? ',' : '\r',
				count);

			if (kind == 0) {
				count++;
			}
		}

		// For kind 0, a, b, c with count 2 finds the comma at 4, cuts after it and returns a, b, …
		// with a space before the ellipsis.
		if (count > 0 && count < length - 1) {
			text = Substring(text, count);
			if (!char.IsWhiteSpace(Last(text))) {
				text += " ";
			}
			text += '…';
		}

		return text;
	}

	#endregion Numbers, Unicode, Strings
	#region Substrings

	public static string PrevString(string str) {
		// Drops the last character.
		return Common.Substring(str, Common.LastIndex(str));
	}

	public static string NextString(string str) {
		// Drops the first character; null and "" pass through.
		return IsEmpty(str) ? str : str.Substring(1);
	}

	public static string Substring(string str, int count) {
		// A negative count or one at or past the length returns the whole string.
		return
			count < 0 || count >= Length(str)
			? str
			: str.Substring(0, count);
	}

	#endregion Substrings
	#region Search chars and digits

	public static bool HasSpaces(string str) {
		return Common.HasIn(str, ' ');
	}

	public static bool HasIn(string str, char chr) {
		return IsEmpty(str) ? false : str.IndexOf(chr) >= 0;
	}

	public static bool HasDigit(string str) {
		foreach (char item in str) {
			if (char.IsDigit(item)) {
				return true;
			}
		}

		return false;
	}

	public static int FromDigits(string str) {
		int i = 0, count = Length(str);
		// Counts leading digits: 2001 A gives 4.
		while (i < count && char.IsDigit(str, i)) {
			i++;
		}

		return i;
	}

	public static int LastDigits(string str) {
		int i = 0, count = Length(str);
		// Counts trailing digits: Alien 3 gives 1.
		while (i < count && char.IsDigit(str, count - i - 1)) {
			i++;
		}

		return i;
	}

	/// <summary>
	/// Inserts spaces for 'long numbers' representation
	/// </summary>
	public static string GetSpacedDigits(string str) {

		// Groups only the leading digit run in threes from its right end: 1234567 km becomes 1 234
		// 567 km. Spaces go in from right to left so earlier positions stay valid.
		int digits = FromDigits(str);

		for (int i = digits - 1; i > 0; i--) {
			if ((digits - i) % 3 == 0) {
				str = str.Insert(i, " ");
			}
		}

		return str;
	}

	public static int CountOf(string str, char chr) {
		int result = 0;
		foreach (char item in str) {
			if (item == chr) {
				result++;
			}
		}
		return result;
	}

	#endregion Search chars and digits
	#region Display and Form type

	public static bool IsUsable(Form form) {
		// Visible and neither minimized nor maximized, the condition the alignment code requires
		// of a target form.
		return IsVisible(form) && IsNormal(form);
	}

	public static bool IsNormal(Form form) {
		return form.WindowState == FormWindowState.Normal;
	}

	public static bool Displayed(Control control) {
		return IsVisible(control) && control.Parent != null;
	}

	public static bool IsVisible(Control control) {
		// Null, disposing or disposed controls are never visible.
		return IsValid(control) && control.Created && control.Visible;
	}

	public static bool IsValid(Control control) {
		return control != null && !control.Disposing && !control.IsDisposed;
	}

	public static bool IsShown(Control control) {
		// Checks that the control is the topmost child of its parent at a point centred
		// horizontally and a quarter down, so a sibling covering it makes this false.
		return
			Displayed(control)
			? control.Parent.GetChildAtPoint(new Point(control.Left + control.Width / 2, control.Top + control.Height / 4)) == control
			: false;
	}

	#endregion Display and Form type
	#region Control Names and states

	public static bool GetControlCheck(Control parent, string name) {
		// A missing control or one that is not a CheckBox reads as unchecked.
		return GetChecked(FindControl(parent, name));
	}

	public static void SetControlCheck(Control parent, string name, bool state) {
		SetChecked(FindControl(parent, name), state);
	}

	public static void SetControlEnabled(Control parent, string name, bool data) {
		FindControl(parent, name).Enabled = data;
	}

	public static void SetParentEnabled(Control parent, string name, bool data) {
		FindControl(parent, name).Parent.Enabled = data;
	}

	public static void SetChecked(Control control, bool data) {
		CheckBox checkBox = control as CheckBox;
		if (checkBox != null) {
			checkBox.Checked = data;
		}
	}

	public static bool GetChecked(Control control) {
		CheckBox checkBox = control as CheckBox;
		// Indeterminate reads as unchecked.
		return checkBox != null && checkBox.CheckState == CheckState.Checked;
	}

	/// <summary>
	/// Normal or Checked (when ThreeState)
	/// </summary>
	public static void LetChecked(Control control) {
		LineItem lineItem = control as LineItem;
		// For a LineItem its checkBox field is toggled instead of the item itself.
		CheckBox checkBox = lineItem != null ? lineItem.checkBox : control as CheckBox;

		if (IsVisible(checkBox) && checkBox.Enabled) {
			CheckState state = checkBox.CheckState;
			// Cycles unchecked to checked, then to indeterminate when ThreeState is set, else back
			// to unchecked; indeterminate goes to unchecked. Hidden or disabled boxes are left as
			// they are.
			checkBox.CheckState = state == CheckState.Unchecked
				? CheckState.Checked
				: (state == CheckState.Checked && checkBox.ThreeState ? CheckState.Indeterminate : CheckState.Unchecked);
		}
	}

	public static void ClearCheck(CheckBox checkBox) {
		if (checkBox != null) {
			// Three-state boxes are cleared to indeterminate, others to unchecked.
			checkBox.CheckState = checkBox.ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
		}
	}

	#endregion Control Names and states

	public static Control FindControl(Control parent, string name) {
		Control.ControlCollection controls = parent.Controls;
		// Mono's Controls[name] throws on a child whose Name was set to null, so the children are
		// compared here as that lookup does: by name, ignoring case.
		Control result = null;
		// Direct children are searched first; an empty name never matches.
		foreach (Control item in controls)
			if (!IsEmpty(name) && string.Compare(item.Name, name, true) == 0) { result = item; break; }

		if (result == null) { // to avoid extra cyle potentially
			// Then each child's subtree is searched depth-first; the first match wins and null
			// means not found.
			foreach (Control item in controls) {
				result = FindControl(item, name);
				if (result != null) {
					break;
				}
			}
		}

		return result;
	}

	public static void SetToolTips() {
		// Reapplies the current AppConfig tip settings to every tool tip created so far.
		foreach (ToolTip toolTip in toolTips) {
			SetToolTip(toolTip);
		}
	}

	public static ToolTip CreateToolTip() {
		ToolTip result = new ToolTip();
		// Registered before it is configured so later SetToolTips calls reach it too.
		toolTips.Add(result);
		SetToolTip(result);

		return result;
	}

	private static void SetToolTip(ToolTip toolTip) {
		// Tips appear after 900 ms and stay for 7 seconds.
		toolTip.InitialDelay = 900;
		toolTip.AutoPopDelay = 7000;
		toolTip.Active = AppConfig.ControlTips;
		toolTip.IsBalloon = AppConfig.BalloonTips;
		toolTip.ShowAlways = AppConfig.TipInactive;
	}

	/// <summary>
	/// Returns list of checks in container and in nested containers
	/// </summary>
	public static ArrayList GetCheckBoxes(Control control) {
		return GetCheckBoxes(control, new ArrayList());
	}

	/// <summary>
	/// Returns list of checks in container and in nested containers
	/// </summary>
	public static ArrayList GetCheckBoxes(Control parent, ArrayList list) {
		// Collects in Controls order, depth-first; check boxes are not searched for nested
		// children, other controls are.
		foreach (Control control in parent.Controls) {
			if (control is CheckBox) {
				list.Add(control);
			}
			else {
				GetCheckBoxes(control, list); // even in GroupBox
			}
		}

		return list;
	}

	public static int GetChecks(Control parent) {
		ArrayList list = GetCheckBoxes(parent);

		int result = 0;
		for (int i = 0; i < list.Count; i++) {
			// Bit i holds the state of the i-th check box from GetCheckBoxes, so SetChecks
			// restores values only while the container keeps the same check boxes in the same
			// order.
			result = SetBit(result, i, ((CheckBox)list[i]).Checked);
		}

		return result;
	}

	public static void SetChecks(Control parent, int data) {
		ArrayList list = GetCheckBoxes(parent);

		for (int i = 0; i < list.Count; i++) {
			((CheckBox)list[i]).Checked = HasBit(data, i);
		}

	}

	/// <summary>
	/// Tries to set transparent background for same-color controls
	/// </summary>
	public static void SetTransparent(Control parent) {
		Color color = parent.BackColor;

		foreach (Control control in parent.Controls) {
			// Only direct children sharing the parent's colour are changed, and text boxes keep
			// theirs; controls that reject a transparent background throw and are skipped.
			if (control.BackColor == color && !(control is TextBoxBase)) {
				try {
					control.BackColor = Color.Transparent;
				}
				catch { }
			}
		}
	}

	// KnownColor

	public static Color GetColor(int clrInt32, int clrKnown) {
		Type type = typeof(KnownColor);
		// clrKnown wins when it is a defined KnownColor; otherwise a known colour with the same
		// ARGB is searched so the result keeps its name, and only then a plain ARGB colour is
		// made.
		if (Enum.IsDefined(type, clrKnown)) {
			return Color.FromKnownColor((KnownColor)clrKnown);
		}

		foreach (KnownColor item in Enum.GetValues(type)) {
			Color color = Color.FromKnownColor(item);
			if (clrInt32 == color.ToArgb()) {
				return color;
			}
		}

		return Color.FromArgb(clrInt32);
	}

	public static string GetRelColor(Color color, int lum) {
		// Returns the colour from Colors.GetRelColor as an HTML colour string.
		return ColorTranslator.ToHtml(Colors.GetRelColor(color, lum));
	}

	public static bool IsAlt {
		get {
			// The static flag lets code report Alt as held; otherwise the live keyboard state
			// decides. IsShift and IsControl below work the same way.
			return isAlt || (Control.ModifierKeys & Keys.Alt) != 0;
		}
	}

	public static bool IsShift {
		get {
			return isShift || (Control.ModifierKeys & Keys.Shift) != 0;
		}
	}

	public static bool IsControl {
		get {
			return isControl || (Control.ModifierKeys & Keys.Control) != 0;
		}
	}

	public static bool IsNone {
		get {
			return Control.ModifierKeys == Keys.None;
		}
	}

	public static bool Any {
		get {
			// Shift or Control held without Alt.
			return (IsShift || IsControl) && !IsAlt;
		}
	}

	public static bool Both {
		get {
			return IsShift && IsControl && !IsAlt;
		}
	}

	public static bool OShift {
		get {
			return IsShift && !IsControl && !IsAlt;
		}
	}

	public static int KeysPlus {
		get {
			// Picks one code by priority: Alt 2, Control 4, Shift 8, none 1, so Control with Shift
			// gives 4.
			return (
				IsAlt ? 2
				: (IsControl ? 4
					: (IsShift ? 8 : 1)));
		}
	}

	/// <summary>
	/// Collects registered file extensions and their perceived types
	/// </summary>
	static Common() {
		// Runs once before the first use of any Common member and reads HKEY_CLASSES_ROOT, so the
		// extension lists reflect this machine's registrations.
		RegistryKey root = Registry.ClassesRoot;
		StringCollection whole = new StringCollection();
		StringCollection video = new StringCollection();
		StringCollection image = new StringCollection();

		foreach (string name in root.GetSubKeyNames()) {
			// Takes only keys that start with a dot, have at least two more characters and whose
			// second character is not an underscore: .avi qualifies, .z and ._x do not.
			if (name.Length > 2 && From(name) == '.' && name[1] != '_') {
				RegistryKey key = root.OpenSubKey(name, false);
				string perceived = (string)key.GetValue("PerceivedType");
				// Stored without the dot and in lower case, the same form GetExtension returns.
				string extension = NextString(name).ToLower();

				if (perceived == "video") {
					video.Add(extension);
				}
				if (perceived == "image") {
					image.Add(extension);
				}
				// Every qualifying extension goes into the whole list, whatever its perceived
				// type.
				whole.Add(extension);

				key.Close();
			}
		}

		wholeExtensions = Arrays.ToArray(whole);
		videoExtensions = Arrays.ToArray(video);
		imageExtensions = Arrays.ToArray(image);
	}

	#region Path types (files|wwwpath).ext

	public static string GetFileNameWithoutExtension(string filePath) {
		// Keeps the full name when the extension is not a real one: Star.Wars stays whole unless
		// wars is registered, while Star Wars.avi gives Star Wars when avi is registered.
		return NoTrueExtension(filePath) ? Path.GetFileName(filePath) : Path.GetFileNameWithoutExtension(filePath);
	}

	public static string GetExtension(string fileName) {
		// Lower-cased and without the dot, so movie.AVI gives avi; a name without extension gives
		// null.
		string result = Path.GetExtension(fileName).ToLower();

		return Common.IsEmpty(result) ? null : Common.NextString(result);
	}

	public static bool NoTrueExtension(string fileName) {
		string item = GetExtension(fileName);
		// The program's own extensions count as real even when the registry does not list them.
		string[] items = new string[] { "cfg", "mvd", "mvl", "mvi", "mvs", "lng", "bak", "upd" };

		return
			Common.IsEmpty(item)
			||
			(
				!Common.HasIn(items, item)
				&&
				!Common.HasIn(wholeExtensions, item)
			);
	}

	public static bool IsVideoFile(string filePath) {
		// The video and image tests use the PerceivedType lists built by the registry scan.
		return Common.HasIn(videoExtensions, GetExtension(filePath));
	}

	public static bool IsImageFile(string filePath) {
		return Common.HasIn(imageExtensions, GetExtension(filePath));
	}

	#endregion File paths
	#region Messages

	public static void ShowInfo(string name) {
		ShowInfo(name, null);
	}

	public static void ShowInfo(string name, object item) {
		ShowInfo(name, item, null);
	}

	public static bool AskFor(string name) {
		return AskFor(name, null);
	}

	public static bool AskFor(string name, object item) {
		return AskFor(name, item, null);
	}

	public static void ShowInfo(string name, object item1, object item2) {
		// The message text comes from Strings.GetMessage with the two items and is shown by
		// InfoForm.
		InfoForm.ShowInfo(Strings.GetMessage(name, item1, item2));
	}

	public static bool AskFor(string name, object item1, object item2) {
		return InfoForm.AskFor(Strings.GetMessage(name, item1, item2));
	}

	/// <summary>
	/// Shows original message when Config value is false
	/// </summary>
	/// <param name="valueName">Option name</param>
	public static bool WithDont(string name, string valueName, object item) {
		return
			AppConfig.GetBoolean(valueName)
			|| AskFor(null, name, item, null, Common.GetArray("DontShow"), Common.GetArray(valueName));
	}

	/// <summary>
	/// Shows DontShow message when Config values are false
	/// </summary>
	/// <param name="checkNames">Strings.GetMessage() key</param>
	/// <param name="dataNames">Option name</param>
	public static bool AskFor(string caption, string name, object item1, object item2, string[] checkNames, string[] dataNames) {
		// The caption defaults to Info.
		InfoForm form = new InfoForm(
			Strings.GetMessage(name, item1, item2),
			Strings.GetCaption(Common.IfEmpty(caption, "Info")),
			MessageBoxButtons.YesNo, checkNames);

		int index;
		// checkNames and dataNames pair by index, and each check box starts from its AppConfig
		// value.
		int count = checkNames.Length;
		for (index = 0; index < count; index++) {
			form.SetChecked(checkNames[index], AppConfig.GetBoolean(dataNames[index]));
		}

		bool result = form.RequestValues();

		// Check box states are written back to AppConfig whatever the answer was.
		for (index = 0; index < count; index++) {
			AppConfig.SetBoolean(dataNames[index], form.GetChecked(checkNames[index]));
		}

		return result;
	}

	public static void ShowException(Exception ex) {
		ShowException(ex, false);
	}

	/// <summary>
	/// Shows caught exception with form or MessageBox
	/// </summary>
	/// <param name="show">Always shows the form or MessageBox</param>
	public static void ShowException(Exception ex, bool show) {
		// Walks to the innermost exception, which is the one saved and shown.
		for (; ex.InnerException != null; ex = ex.InnerException) ;

		// A forced show does not save; otherwise saving and showing follow their two options
		// independently.
		if (!show && AppConfig.SaveExceptions) {
			Files.SaveException(ex);
		}
		if (show || AppConfig.ShowExceptions) {
			InfoForm.ShowException(ex);
		}
	}

	#endregion Messages

	public static void AskForSavedImage(string path) {
		if (!Common.IsEmpty(path)) {
			string dir = Path.GetDirectoryName(path);
			// Yes opens the folder; no copies its path to the clipboard instead.
			if (Common.AskFor("ImageSaved", Path.GetFileName(path), Paths.GetAsSpecialName(dir))) {
				Program.OpenFolder(dir);
			}
			else {
				Common.SetToClipboard(dir);
			}
		}
	}

}
