using System.Reflection;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests
{
	/// <summary>
	/// What the menu tests read off the screens: label texts, button titles and the views' own
	/// fields that hold labels built in code.
	/// </summary>
	internal static class Screens
	{
		public static syveTiaManager Manager
		{
			get { return syveTiaManager.getInstance(); }
		}

		/// <summary>
		/// Presses the hardware Back button until the main menu is the current view.
		/// </summary>
		public static void ToMainMenu(GameFixture game)
		{
			for (int i = 0; i < 8 && game.Current != Manager.MainMenu; ++i)
			{
				ViewManager.getInstance().onDeviceButtonBack();
				game.Frames(1);
			}
			Assert.Same(Manager.MainMenu, game.Current);
		}

		public static string Text(itrHudView view, string pszLabel)
		{
			return view.getTextByName(elvevioHash.hashValue(pszLabel)).getString();
		}

		public static bool Hidden(itrHudView view, string pszLabel)
		{
			return view.getTextByName(elvevioHash.hashValue(pszLabel)).getHidden();
		}

		public static string Title(itrHudView view, string pszButton)
		{
			return view.getButtonByName(elvevioHash.hashValue(pszButton)).getTitleText().getString();
		}

		/// <summary>
		/// Drags from the button's centre to x on the landscape screen, one touch per frame as the
		/// start hands the mouse to the views.
		/// </summary>
		public static void Drag(GameFixture game, itrUIObjectButton pButton, float x)
		{
			Vector2 vFrom = new Vector2(800 - pButton.getPosition().Y, 480 - pButton.getPosition().X);
			game.Drag(vFrom.X, vFrom.Y, x, vFrom.Y, 1);
		}

		public static T Field<T>(object o, string pszName)
		{
			for (System.Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(pszName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return (T)f.GetValue(o);
				}
			}
			throw new System.MissingFieldException(pszName);
		}
	}
}
