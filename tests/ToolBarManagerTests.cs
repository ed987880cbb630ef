/*
 * Checks ToolBarManager against a ToolBar subclass whose Press raises the protected OnButtonClick.
 * After Update, only the button with a registered handler is enabled and a click runs that
 * handler; unregistering disables the button, and later clicks no longer reach the handler.
 */
using System;
using System.Windows.Forms;
using EDXPad;
using Xunit;

namespace galroBex.Tests
{
	public class ToolBarManagerTests
	{
		class Bar : ToolBar
		{
			public void Press(ToolBarButton b)
			{
				OnButtonClick(new ToolBarButtonClickEventArgs(b));
			}
		}

		[Fact]
		public void HandlersRunEnableAndUnregister()
		{
			Bar bar = new Bar();
			ToolBarButton save = new ToolBarButton(), idle = new ToolBarButton();
			bar.Buttons.AddRange(new ToolBarButton[] { save, idle });
			ToolBarManager m = new ToolBarManager(bar);
			int clicks = 0;
			EventHandler h = delegate { clicks++; };
			m.RegisterClickHandler(save, h, false);
			m.Update();
			Assert.True(save.Enabled);
			Assert.False(idle.Enabled);

			bar.Press(save);
			Assert.Equal(1, clicks);

			m.UnregisterClickHandler(save, h, true);
			Assert.False(save.Enabled);
			bar.Press(save);
			Assert.Equal(1, clicks);
		}
	}
}
