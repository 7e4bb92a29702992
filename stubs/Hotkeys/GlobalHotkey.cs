// Stand-in for a system-wide hotkey library (Windows' RegisterHotKey, which Mono does not have):
// it watches the application's key messages and, for its key and modifier, delivers WM_HOTKEY
// (WParam = its id) to the form's WndProc.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Hotkeys
{
	public class GlobalHotkey : IMessageFilter
	{
		const int WM_KEYDOWN = 0x0100;
		const int WM_SYSKEYDOWN = 0x0104;
		const int WM_HOTKEY = 0x0312;
		static int lastId;
		static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);

		readonly int modifier;
		readonly Keys key;
		readonly Form form;
		readonly int id;
		bool registered;

		/// <summary>
		/// modifier: 1 Alt, 2 Control, 4 Shift (as RegisterHotKey takes them), 0 none.
		/// </summary>
		public GlobalHotkey(int modifier, Keys key, Form form)
		{
			this.modifier = modifier;
			this.key = key;
			this.form = form;
			id = ++lastId;
		}

		public bool Register()
		{
			if (!registered)
				Application.AddMessageFilter(this);
			registered = true;
			return true;
		}

		public bool Unregister()
		{
			if (registered)
				Application.RemoveMessageFilter(this);
			registered = false;
			return true;
		}

		public override int GetHashCode()
		{
			return id;
		}

		Keys Modifiers
		{
			get {
				Keys keys = Keys.None;
				if ((modifier & 1) != 0) keys |= Keys.Alt;
				if ((modifier & 2) != 0) keys |= Keys.Control;
				if ((modifier & 4) != 0) keys |= Keys.Shift;
				return keys;
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			if ((m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN) || form.IsDisposed)
				return false;
			if (((Keys)(int)(long)m.WParam & Keys.KeyCode) != key || Control.ModifierKeys != Modifiers)
				return false;
			Message hotkey = Message.Create(form.Handle, WM_HOTKEY, (IntPtr)id, IntPtr.Zero);
			wndProc.Invoke(form, new object[] { hotkey });
			return true;
		}
	}
}
