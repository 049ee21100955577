/*
 * Shows the signed-in player's achievements in a table view inside a screen built from loaded
 * layout data. LoadData wires up the back button and title and adds a dcAchievementsTableView
 * placed over the border image. initImages either fetches the list again from gamer services or
 * rebuilds textures from the cached collection. The async callback stores the list and builds
 * textures only while this view is current. Errors are not shown where they occur: they set
 * m_bShowGenericPopup, and the next Update turns that into a popup or an error report.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Implode
{
	public class dcAchievementsView : itrBaseView
	{
		/// <summary>
		/// Guards the callback's update of the collection and textures; only
		/// GetAchievementsCallback takes this lock.
		/// </summary>
		private object achievementsLockObject = new object();
		public ePopupType m_eGenericPopupType = ePopupType.POPUP_NONE;
		
		private bool					m_bLoaded;
		private itrUIObjectText			m_pTxtProgress;
		private itrUIObjectTableView	m_pTableView;
		
		/// <summary>
		/// Null until a fetch completes; clearScrollView sets it back to null so the next
		/// initImages fetches again.
		/// </summary>
		private AchievementCollection	m_pAchievements;
		
		private enum eAchievementState
		{
			STATE_NONE,
			STATE_WAITING_FOR_LIST,
			STATE_READY,
		};
		/// <summary>
		/// Set to waiting when a fetch starts and to ready when the callback stores the list.
		/// </summary>
		private eAchievementState		m_eAchievementState = new eAchievementState();
		
		/// <summary>
		/// Textures in the same order as the achievements in m_pAchievements, index for index;
		/// emptied by releaseImages and ClearObjects.
		/// </summary>
		private System.Collections.Generic.List<itlTexture>	m_pAchievementImages;
		
		public bool IsLoaded{ get{ return m_bLoaded; } }
		
		/// <summary>
		/// Set by the exception handlers; Update shows the popup and clears the flag, so each error
		/// is handled once.
		/// </summary>
		public bool m_bShowGenericPopup = false;
		
		public dcAchievementsView()
		{
		}
		
		/// <summary>
		/// The sender's parent is cast to this view, so the handler only fits buttons placed
		/// directly in a dcAchievementsView.
		/// </summary>
		public static void backPressed(object sender)
		{
			itrUIObjectButton	pButton = (itrUIObjectButton)sender;
			dcAchievementsView	pView = (dcAchievementsView)(pButton.getParent());
			
			syveTiaManager.getInstance().soundMenuBack();
			pView.close();
		}
		
		public static dcAchievementsView createInstance()
		{
			dcAchievementsView pInstance = new dcAchievementsView();
			if( pInstance == null ) return null;
			
			// backPressed is registered under the hash of its name; onDeviceButtonBack also calls
			// it directly with the back button.
			pInstance.setFunction( backPressed, ELVEVIO.elvevioHash.hashValue("backPressed") );
			pInstance.m_pAchievementImages = new System.Collections.Generic.List<itlTexture>(6);
			pInstance.m_bOpaque = true;
			
			return pInstance;
		}
		
		public override void Render()
		{
			base.Render();
		}
		
		public override void Update( float fTimeElapsed )
		{
			base.Update(fTimeElapsed);
			if( m_bShowGenericPopup ) 
			{
				m_bShowGenericPopup = false;
				// An unknown error goes to the shared error handler with code 22 instead of a
				// popup.
				if( m_eGenericPopupType == ePopupType.POPUP_UNKNOWN_ERROR )
				{
					syveTiaManager.getInstance().onUnknownError(22);
					return ;
				}
				else
				{
					dcGenericPopupView	pView = syveTiaManager.getInstance().GenericPopupView;
					pView.setPopupType( m_eGenericPopupType );
					ViewManager.getInstance().pushView( pView, true );		
				}
			}
		}
		
		public override void ClearObjects()
		{
			base.ClearObjects();
			for( int ii = 0; ii < m_pAchievementImages.Count; ++ii )
			{
				m_pAchievementImages[ii] = null;
			}
			m_pAchievementImages.Clear();
			
			m_pTableView = null;
			
			m_bLoaded = false;
		}
		
		public override void LoadData( FileIO pFile )
		{
			// Runs once per load; ClearObjects resets m_bLoaded so the layout can be built again.
			if( m_bLoaded ) return;
			
			base.LoadData( pFile );
			
			itrUIObjectButton	pButton = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btBack") );
			pButton.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK) );

			itrUIObjectText		pText = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtTitle") );
			pText.setText( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_ACHIEVEMENTS).ToUpper() );
			
			itrUIObjectImage	pImage = getImageByName( ELVEVIO.elvevioHash.hashValue("m_imgBorder") );
			Vector2				vBorderPos = pImage.getPosition();
			Vector2				vBorderDim = pImage.getDimensions();
			
			// The table is inset 20 units in each dimension from the border and placed at the
			// border's position, so a 400×300 border gives a 380×280 table.
			m_pTableView = dcAchievementsTableView.createInstance( (itrBaseView)this, new Vector2( vBorderDim.X - 20.0f, vBorderDim.Y - 20.0f), vBorderPos );
			PushViewRender( m_pTableView );
			PushViewInput( m_pTableView );
			
			m_bLoaded = true;
		}
		
		public override void PushCommonElementsFront()
		{
		}
		
		public override void initImages()
		{
			base.initImages();
			// Fetches again when an achievement was just awarded or nothing is cached; otherwise
			// textures are rebuilt from the cached list, since releaseImages empties them.
			if( syveTiaManager.getInstance().getAchievementMgr().AchievementAwarded == true || m_pAchievements == null )
			{
				clearScrollView();
				getAchievements();
			}
			else
			{
				itlTexture pTextureImage = null;
				for( int ii = 0; ii < m_pAchievements.Count; ++ii )
				{
					using( System.IO.Stream stream = m_pAchievements[ii].GetPicture() )
					{
						pTextureImage = itlTexture.createInstance( Microsoft.Xna.Framework.Graphics.Texture2D.FromStream( MainApp.graphics.GraphicsDevice, stream ) ); 
						m_pAchievementImages.Add( pTextureImage );
					}
				}
			}
			// Reloads the table at once, even while a fetch is still pending; the callback reloads
			// it again when the list arrives.
			updateScreen();
		}
		
		public override void releaseImages()
		{
			base.releaseImages();
			for( int ii = 0; ii < m_pAchievementImages.Count; ++ii )
			{
				m_pAchievementImages[ii] = null;
			}
			m_pAchievementImages.Clear();
		}
		
		public override void close()
		{
			PhysicsView.getInstance().PhysInput = true;
			base.close();
		}
		
		public override void onDeviceButtonBack()
		{
			backPressed( getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btBack") ) );
		}
		
		public void getAchievements()
		{
			try
			{
				// Only a signed-in, non-guest player on PlayerIndex.One gets a fetch; otherwise
				// nothing is requested.
				if( Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Count > 0 )
				{
					SignedInGamer pSignedInGamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[PlayerIndex.One];
					if( pSignedInGamer.IsGuest == false )
					{
						m_eAchievementState = eAchievementState.STATE_WAITING_FOR_LIST;
						pSignedInGamer.BeginGetAchievements( GetAchievementsCallback, pSignedInGamer );
					}
				}
			}
			catch( GameUpdateRequiredException )
			{
				// A required game update is handed to MainApp instead of producing a popup.
				MainApp.getInstance.HandleGameUpdateRequired();
			}
			catch( Exception ex )
			{
				// This is a crappy error message to give
				m_eGenericPopupType = ePopupType.POPUP_UNKNOWN_ERROR;
				m_bShowGenericPopup = true;
			}
		}
		
		public void updateScreen()
		{
			m_pTableView.reloadData();
		}
		
		private void clearScrollView()
		{
			m_pAchievements = null;						
        }
		
		public AchievementCollection getAchievementCollection()
		{
			return m_pAchievements;
		}
		
		public int getAchievementCount()
		{
			if( m_pAchievements == null ) return 0;
			return m_pAchievements.Count;
		}
		public itlTexture getAchievementImage( int iIndex )
		{
			// Gives null when no list is loaded or textures have not yet been built up to that
			// index.
			if( m_pAchievements == null || iIndex >= m_pAchievementImages.Count ) return null;
			return m_pAchievementImages[iIndex];
		}
		
		protected void GetAchievementsCallback( IAsyncResult result )
		{
			SignedInGamer gamer = result.AsyncState as SignedInGamer;
			if( gamer == null ) return;

			try
			{
				lock( achievementsLockObject )
				{
					// Completes the call begun in getAchievements; the gamer passed there as state
					// was read back above.
					m_pAchievements = gamer.EndGetAchievements( result );				
					m_eAchievementState = eAchievementState.STATE_READY;
				
					// Textures are built only while this view is current; otherwise the collection
					// is kept for initImages to build them later.
					if( ViewManager.getInstance().isCurrentView( this ) == true )
					{
						itlTexture		pTextureImage = null;
						
						for( int ii = 0; ii < m_pAchievements.Count; ++ii )
						{
							using( System.IO.Stream stream = m_pAchievements[ii].GetPicture() )
							{
								pTextureImage = itlTexture.createInstance( Microsoft.Xna.Framework.Graphics.Texture2D.FromStream( MainApp.graphics.GraphicsDevice, stream ) ); 
								m_pAchievementImages.Add( pTextureImage );
							}
						}
						updateScreen();
					}
				}
			}
			catch( GameUpdateRequiredException )
			{
				// As in getAchievements, a required update goes to MainApp and other failures set
				// the popup flag for Update.
				MainApp.getInstance.HandleGameUpdateRequired();
			}
			catch( Exception ex )
			{
				// This is a crappy error message to give
				m_eGenericPopupType = ePopupType.POPUP_UNKNOWN_ERROR;
				m_bShowGenericPopup = true;
			}
		}		
	}
}
