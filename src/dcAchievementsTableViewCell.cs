/*
 * Builds and refreshes a table row for one achievement: a rotated background sprite, an
 * achievement image, name, description and score text, and an earned/unearned badge.
 * createInstance creates and places every subview once, using the cell's dimensions. Callers then
 * fill the public fields and call updateScreen, directly or through setShouldHighlight, to copy
 * them into the subviews.
 */
namespace Implode
{
	public class dcAchievementsTableViewCell : itrUIObjectTableViewCell
	{
		/// <summary>
		/// These public fields are read only by updateScreen, so changes to them show nothing until
		/// updateScreen runs.
		/// </summary>
		public string m_sDescription;
		public string m_sName;
		public int m_iGamerScore;
		public bool m_bEarned;
		
		private itrUIObjectImage m_pImgAchievement;
		private itrUIObjectImage m_pImgBackground;
		
		private itrUIObjectText m_pTxtGamerScore;
		private itrUIObjectText m_pTxtName;
		private itrUIObjectText m_pTxtDescription;
		
		private itrUIObjectImage m_pImgEarned;
		
		private bool m_bLoaded;
		
		public bool IsLoaded
		{
			get
			{
				return m_bLoaded;
			}
		}
		
		protected dcAchievementsTableViewCell( itrUIObjectTableView pParent, uint iCellIdentifier )
			: base( pParent, iCellIdentifier )
		{
		}
		
		public static dcAchievementsTableViewCell createInstance( itrUIObjectTableView pParent, uint iCellIdentifier )
		{
			dcAchievementsTableViewCell pView = new dcAchievementsTableViewCell( pParent, iCellIdentifier );
			
			if (pView == null)
			{
				return null;
			}
			
			// The background and both badge sprites come from this one sprite set.
			byte iSetID = SpriteConstants.SP_SETID(7424);
	
			// The centre uses the cell's dimensions with X and Y swapped, matching the -90
			// rotation. For example, dimensions (100, 800) give a centre of (400, 50).
			pView.m_pImgBackground = itrUIObjectImage.createInstance( pView.getDimensions(), new Microsoft.Xna.Framework.Vector2( pView.getDimensions().Y/2.0f, pView.getDimensions().X/2.0f ), pParent );
			pView.m_pImgBackground.setRotation(-90.0f);
			pView.m_pImgBackground.setImage( EngineManager.Instance.getImage(iSetID), iSetID, SpriteConstants.SP_SPRITEID(7429) );
			pView.AddSubview( pView.m_pImgBackground, true, false );

			pView.m_pImgAchievement = itrUIObjectImage.createInstance( new Microsoft.Xna.Framework.Vector2( 70.0f, 70.0f ), new Microsoft.Xna.Framework.Vector2( pView.getDimensions().Y/2.0f, 50 ), pParent );
			pView.m_pImgAchievement.setRotation(-90.0f);
			// The image starts empty. updateScreen fills it with the picture for this cell's row.
			pView.m_pImgAchievement.setImage( (itlTexture)null, 255, 255 );
			pView.AddSubview( pView.m_pImgAchievement, true, false );

			pView.m_pTxtName = itrUIObjectText.createInstance(25, pView);
			pView.m_pTxtName.setFrame( 200, 20);
			// The name and the gamer score sit 20 units to one side of the midline, and the
			// description sits 20 units to the other side.
			pView.m_pTxtName.setCenter( pView.getDimensions().Y/2.0f - 20.0f, 110 );
			pView.m_pTxtName.setFont(2);
			pView.m_pTxtName.setRotation(90.0f);
			pView.m_pTxtName.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			pView.m_pTxtName.setAlignment( Font.Alignment.ALIGN_LEFT );
			pView.AddSubview(pView.m_pTxtName, true, false);

			pView.m_pTxtDescription = itrUIObjectText.createInstance(100, pView);
			pView.m_pTxtDescription.setFrame( 500, 20);
			pView.m_pTxtDescription.setCenter( pView.getDimensions().Y/2.0f + 20.0f, 110 );
			pView.m_pTxtDescription.setFont(2);
			pView.m_pTxtDescription.setRotation(90.0f);
			pView.m_pTxtDescription.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			pView.m_pTxtDescription.setAlignment( Font.Alignment.ALIGN_LEFT );
			pView.AddSubview(pView.m_pTxtDescription, true, false);

			pView.m_pTxtGamerScore = itrUIObjectText.createInstance(50, pView);
			pView.m_pTxtGamerScore.setFrame( 200, 20);
			pView.m_pTxtGamerScore.setCenter( pView.getDimensions().Y/2.0f - 20.0f, 650 );
			pView.m_pTxtGamerScore.setFont(2);
			pView.m_pTxtGamerScore.setRotation(90.0f);
			pView.m_pTxtGamerScore.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			pView.m_pTxtGamerScore.setAlignment( Font.Alignment.ALIGN_LEFT );
			pView.AddSubview(pView.m_pTxtGamerScore, true, false);
			
			// The badge starts with the same sprite updateScreen uses when m_bEarned is true.
			// updateScreen then replaces it based on the flag.
			pView.m_pImgEarned = itrUIObjectImage.createInstance( new Microsoft.Xna.Framework.Vector2( 50.0f, 50.0f ), new Microsoft.Xna.Framework.Vector2( pView.getDimensions().Y/2.0f + 20.0f, 670 ), pParent );
			pView.m_pImgEarned.setRotation(-90.0f);
			pView.m_pImgEarned.setImage( EngineManager.Instance.getImage(iSetID), iSetID, SpriteConstants.SP_SPRITEID(7458) );
			pView.AddSubview( pView.m_pImgEarned, true, false );
			
			return pView;
		}
		
		public override void Render()
		{	
			base.Render();
		
		}
		
		/// <summary>
		/// updateScreen resets m_bHighlight to false at its end, so getShouldHighlight returns
		/// false right after this call, even when true was passed in.
		/// </summary>
		public override void setShouldHighlight( bool bHighlight )
		{
			m_bHighlight = bHighlight;
			
			updateScreen();
		}
		
		public bool getShouldHighlight()
		{
			return m_bHighlight;
		}
		
		/// <summary>
		/// The achievement image is looked up by m_iRow, so the table must set Row before this
		/// runs. A score of 15 is shown as "15G".
		/// </summary>
		public void updateScreen()
		{
			m_pTxtDescription.setText(m_sDescription);
			m_pTxtName.setText(m_sName);
			m_pTxtGamerScore.setText(m_iGamerScore.ToString() + "G"); 
			
			m_pImgAchievement.setImage( syveTiaManager.getInstance().AchievementsView.getAchievementImage( m_iRow ), 255, 255 );
			
			byte iSetID = SpriteConstants.SP_SETID(7424);
			
			// Both badge sprites come from the same set and differ only in sprite ID.
			if ( m_bEarned )
			{
				m_pImgEarned.setImage( EngineManager.Instance.getImage(iSetID), iSetID, SpriteConstants.SP_SPRITEID(7458) );
			}
			else
			{
				m_pImgEarned.setImage( EngineManager.Instance.getImage(iSetID), iSetID, SpriteConstants.SP_SPRITEID(7445) );
			}
			
			m_bHighlight = false;
		}
	}
}
