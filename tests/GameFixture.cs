using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Starts the game once for the tests of the "game" collection, as Program.Main does, on a new
	/// isolated store, and runs its frames on demand. Taps go through PhysicsView's input handlers,
	/// as the start hands them the mouse.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		public MainPhoneApp App;
		private int m_iTouchId;

		public GameFixture()
		{
			IsolatedStorageFile.GetUserStoreForApplication().Remove();
			App = new MainPhoneApp();
			RunUntil(() => syveTiaManager.getInstance() != null && syveTiaManager.getInstance().commonExists() && PhysicsView.getInstance().isNormalState());
		}

		public itrBaseView Current
		{
			get { return ViewManager.getInstance().getCurrentView(); }
		}

		// MonoGame's own run loop, after each frame, runs what other threads queued for the game
		// thread (a texture made on a download's thread waits there); RunOneFrame leaves that out.
		private static readonly MethodInfo s_pRunQueuedForGameThread = typeof(Microsoft.Xna.Framework.Game).Assembly
			.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

		private void RunFrame()
		{
			App.RunOneFrame();
			s_pRunQueuedForGameThread.Invoke(null, null);
		}

		public void Frames(int iCount)
		{
			for (int i = 0; i < iCount; ++i)
			{
				RunFrame();
			}
		}

		public void RunUntil(Func<bool> condition, int iMaxFrames = 300)
		{
			for (int i = 0; i < iMaxFrames && !condition(); ++i)
			{
				RunFrame();
			}
			Assert.True(condition(), "the game did not get there in " + iMaxFrames + " frames");
		}

		/// <summary>
		/// Taps the named button of the current view at its centre, then runs a frame.
		/// </summary>
		public void Press(string pszButton)
		{
			itrUIObjectButton pButton = Current.getButtonByName(elvevioHash.hashValue(pszButton));
			Assert.NotNull(pButton);
			// The buttons turn a landscape touch (x, y) into the portrait point (480 - y, 800 - x).
			Tap(800 - pButton.getPosition().Y, 480 - pButton.getPosition().X);
		}

		public void Tap(float x, float y)
		{
			++m_iTouchId;
			Touch(new TouchLocation(m_iTouchId, TouchLocationState.Pressed, new Microsoft.Xna.Framework.Vector2(x, y)));
			Touch(new TouchLocation(m_iTouchId, TouchLocationState.Released, new Microsoft.Xna.Framework.Vector2(x, y)));
			Frames(1);
		}

		/// <summary>
		/// Presses at (x, y), moves the touch in iSteps frames to (toX, toY) and lets go there
		/// (landscape screen pixels), as a finger dragging.
		/// </summary>
		public void Drag(float x, float y, float toX, float toY, int iSteps = 5)
		{
			++m_iTouchId;
			Touch(new TouchLocation(m_iTouchId, TouchLocationState.Pressed, new Microsoft.Xna.Framework.Vector2(x, y)));
			Frames(1);
			for (int i = 1; i <= iSteps; ++i)
			{
				Microsoft.Xna.Framework.Vector2 at = new Microsoft.Xna.Framework.Vector2(x + (toX - x) * i / iSteps, y + (toY - y) * i / iSteps);
				Touch(new TouchLocation(m_iTouchId, TouchLocationState.Moved, at));
				Frames(1);
			}
			Touch(new TouchLocation(m_iTouchId, TouchLocationState.Released, new Microsoft.Xna.Framework.Vector2(toX, toY)));
			Frames(1);
		}

		private void Touch(TouchLocation touch)
		{
			// As the start does: each touch goes to the handler of its phase.
			TouchCollection touches = new TouchCollection(new TouchLocation[] { touch });
			bool bValid = false;
			if (touch.State == TouchLocationState.Pressed)
			{
				PhysicsView.getInstance().HandleInputBegan(touches, ref bValid);
			}
			else if (touch.State == TouchLocationState.Moved)
			{
				PhysicsView.getInstance().HandleInputMove(touches);
			}
			else
			{
				PhysicsView.getInstance().HandleInputEnd(touches);
			}
		}

		public void Dispose()
		{
			App.Dispose();
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
