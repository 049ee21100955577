/*
 * Shows a tips screen: a titled view with a back button and a scroll view holding one rotated text
 * block. createInstance registers the back handler and loads the layout. LoadData sets the
 * captions and builds the scroll view, only once until ClearObjects resets the flag. initImages,
 * which needs that scroll view, then adds the tips text and sizes the content. releaseImages
 * removes the text again. Back, from the button or the device key, plays a sound and closes the
 * view.
 */
using Microsoft.Xna.Framework;

namespace Implode
{
	public class dcTipsView : itrBaseView
	{
		private bool m_bLoaded;

		private itrUIObjectScrollView m_pScrollView;

		private itrUIObjectText m_pTxtTips = null;

		public bool IsLoaded
		{
			get
			{
				return m_bLoaded;
			}
		}

		public static void backPressed(object sender)
		{
			itrUIObjectButton backButton = (itrUIObjectButton)sender;
			// The pressed button's parent is cast back to this view, so the handler stays static.
			dcTipsView menu = (dcTipsView)(object)backButton.getParent();

			// Sound
			syveTiaManager.getInstance().soundMenuBack();

			// Close
			menu.close();
		}

		public static dcTipsView createInstance()
		{
			dcTipsView instance = new dcTipsView();

			if (instance == null) return null;

			instance.setFunction(new FUNC_PTR(dcTipsView.backPressed), ELVEVIO.elvevioHash.hashValue("backPressed"));
			instance.m_bOpaque = true;

			syveTiaManager.getInstance().LoadHudView(instance, EngineManager.Instance.getUiConfigFilename(12));

			return instance;
		}

		public override void Render()
		{
			base.Render();
		}

		public override void ClearObjects()
		{
			base.ClearObjects();

			m_pScrollView = null;
			m_pTxtTips = null;	

			m_bLoaded = false;
		}

		public override void LoadData(FileIO pFile)
		{
			if (m_bLoaded) return;

			base.LoadData(pFile);

			// General
			itrUIObjectButton backButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack"));
			backButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));

			itrUIObjectText pTitle = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
			pTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_TIPS));

			itrUIObjectImage pBorder = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBorder"));
			// The scroll area is inset from the border image, e.g. a 400x300 border gives a
			// 350x270 scroll view at the border's position.
			Vector2 scrollDimensions = new Vector2(pBorder.getDimensions().X - 50f, pBorder.getDimensions().Y - 30f);
			m_pScrollView = itrUIObjectScrollView.createInstance(this, scrollDimensions, pBorder.getPosition());
			
			this.PushViewRender(m_pScrollView);
			this.PushViewInput(m_pScrollView);

			m_bLoaded = true;
		}

		public override void initImages()
		{
			base.initImages();

			string text = EngineManager.Instance.GetString(TextConstants.TEXT_TIPS_TEXTVIEW);
			int lines = text.Length;

			m_pTxtTips = itrUIObjectText.createInstance(lines, m_pScrollView);
			m_pTxtTips.setFrame( m_pScrollView.getDimensions().X, m_pScrollView.getDimensions().Y );
			m_pTxtTips.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
			m_pTxtTips.setAlignment(Font.Alignment.ALIGN_LEFT);
			m_pTxtTips.setRotation(90);
			m_pTxtTips.setFont((int)Font.FONTID.FONT_GENERIC_UI_12);
			m_pTxtTips.setText(text); 
			// With the text turned 90 degrees, its render height runs across the screen. Centering
			// at half that height lines its edge up with the scroll origin.
			m_pTxtTips.setCenter( (m_pTxtTips.getRenderHeight()/2), 0 );

			m_pScrollView.AddSubview(m_pTxtTips, true, false);

			// Content width is the rotated text's render height plus 20, e.g. 800 gives 820, so
			// the view scrolls sideways through the whole text.
			Vector2 contentSize = new Vector2(m_pTxtTips.getRenderHeight() + 20, m_pScrollView.getDimensions().X);
			m_pScrollView.setContentSize(contentSize.X, contentSize.Y);
			
			updateScreen();
		}

		public override void releaseImages()
		{
			base.releaseImages();

			// Only the text is dropped here; the scroll view stays, so initImages can rebuild the
			// text into it.
			m_pScrollView.RemoveSubview(m_pTxtTips);
			m_pTxtTips = null;
		}

		public override void close()
		{
			// Physics input is turned back on before the base close runs.
			PhysicsView.getInstance().PhysInput = true;
			base.close();
		}

		public override void onDeviceButtonBack()
		{
			dcTipsView.backPressed((object)getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack")));
		}

		private void updateScreen()
		{
			m_pScrollView.setContentOffset(0, 0);
		}
	}
}
