namespace Implode
{
	/// <summary>
	/// Keeps the current view and a chain of earlier views through setLastView; every pushed view
	/// is drawn as a child of the dummy view.
	/// </summary>
	public class ViewManager : itrHudView
	{
		private static ViewManager g_instance;
		private int m_activeView;
		private itrBaseView m_pCurrentView;
		private itrBaseView m_pDummyView;

		//This rect is used for the default position of the GenericPopup
		private Microsoft.Xna.Framework.Rectangle m_screenFrame;

		public itrBaseView DummyView
		{
			get {return m_pDummyView;}
		}

		private ViewManager()
		{
		}

		/// <summary>
		/// Returns null until createInstance has run.
		/// </summary>
		public static ViewManager getInstance()
		{
			return g_instance;
		}

		public static ViewManager createInstance(Microsoft.Xna.Framework.Rectangle pFrame)
		{
			ViewManager pInstance = new ViewManager();
			if(pInstance == null)
				return null;

			//This is a sizing canvas. ViewManager cannot use Render to output so we use a dummy view
			//to handle output. This means that PhysicsView will need to position itself offset from
			//ViewManager.
			pInstance.m_pDummyView = new itrBaseView();	//Non destructive use of PhysicsView. This wouldn't be possible otherwise.
			pInstance.m_pDummyView.setFrame(pFrame.Width, pFrame.Height);

			pInstance.m_pCurrentView = null;
			g_instance = pInstance;

			return pInstance;
		}

		public void Setup(PhysicsView pView)
		{
			//Grab the viewport for the popups
			m_screenFrame = MainApp.graphics.GraphicsDevice.Viewport.Bounds;

			//We need to set all this stuff up so that when we switch to the map or the editor we have
			//something to look at.
			AddSubview(m_pDummyView, true, true);
			// Images must be loaded before the view is attached, so it has something to draw when
			// first shown.
			pView.initImages();
			m_pDummyView.AddSubview(pView, true, true);

			m_pCurrentView = pView;
		}

		/// <summary>
		/// Relies on the current view's close to restore the previous view as current.
		/// </summary>
		public void popView()
		{
			m_pCurrentView.close();
		}

		public void pushView(itrBaseView pView, bool bSuspend = true)
		{
			if(m_pCurrentView != pView)
			{
				if(bSuspend && m_pCurrentView != null)
				{
					m_pCurrentView.suspend();
				}

				_pushView(pView);
			}
		}

		public void setCurrentView(itrBaseView pView)
		{
			m_pCurrentView = pView;
		}

		/// <summary>
		/// Never ends if pView is not in the chain of views below the current one.
		/// </summary>
		public void popTillView(itrBaseView pView)
		{
			while(m_pCurrentView != pView)
			{
				m_pCurrentView.close();
			}
		}

		public itrBaseView getCurrentView()
		{
			return m_pCurrentView;
		}

		public bool isCurrentView(itrBaseView pView)
		{
			// Throws when pView is null.
			return pView.Equals(m_pCurrentView);
		}

		private void _pushView(itrBaseView pView)
		{
			//Open the view
			pView.initImages();
			m_pDummyView.AddSubview(pView, true, true);
			// The previous view is recorded before the current one is replaced, so closing can go
			// back to it.
			pView.setLastView(m_pCurrentView);
			m_pCurrentView = pView;
		}

		public override void Render()
		{
			// While PhysicsView is current, it is drawn and updated elsewhere, so the dummy view
			// is skipped.
			if (isCurrentView(PhysicsView.getInstance()) == false)
			{
				m_pDummyView.Render();
			}
		}

		public override void Update(float fTimeElapsed)
		{
			if (isCurrentView(PhysicsView.getInstance()) == false)
			{
				m_pDummyView.Update(fTimeElapsed);
			}
		}

		//The modal alerts will grab the back press function by setting itself to the hudView.
		//Otherwise, we setup this function belong to ViewManager so that the PhysicsView will
		//recieve a back pressed function.
		public void onDeviceButtonBack()
		{
			m_pCurrentView.onDeviceButtonBack();
		}
	}
}
