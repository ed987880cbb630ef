/*
 * Opens the pad form, opens the editor control's context menu twice and then checks both menus.
 * The context menu must list Copy, Cut, Paste, a separator and Language, and the form's Edit menu
 * must still hold Cut, Copy and Paste as its fourth to sixth items.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace galroBex.Tests
{
	public class EDXPadTests
	{
		[Fact]
		public void ContextMenuLeavesTheEditMenuItsItems()
		{
			using (EDXPad.eDXPad pad = new EDXPad.eDXPad())
			{
				Control edx = pad.Controls.Find("edx", true).Single();
				// OnPopup is protected, so reflection is the only way to raise the popup without a
				// real right-click.
				MethodInfo popup = typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic);
				popup.Invoke(edx.ContextMenu, new object[] { EventArgs.Empty });
				// A second popup checks that opening the menu again adds no duplicate items and
				// takes no more from the Edit menu.
				popup.Invoke(edx.ContextMenu, new object[] { EventArgs.Empty });

				Assert.Equal(new string[] { "Copy", "Cut", "Paste", "-", "Language" }, edx.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				MenuItem edit = pad.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Edit");
				Assert.Equal(new string[] { "Cut", "Copy", "Paste" }, edit.MenuItems.Cast<MenuItem>().Skip(3).Take(3).Select(m => m.Text));
			}
		}
	}
}
