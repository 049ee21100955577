/*
 * Shows a scrollable credits text with a back button. createInstance builds the view, registers
 * backPressed under a hashed name and passes the view to syveTiaManager with UI config 25.
 * LoadData fills the widgets and reads the text file for the current language. It runs only once
 * until ClearObjects drops the widget references and resets m_bLoaded, so the next LoadData
 * rebuilds everything. Closing, whether from the on-screen button or the device back button, plays
 * the menu-back sound and re-enables physics input.
 */
using System;
using ELVEVIO;
using Microsoft.Xna.Framework;
using System.Globalization;
using System.Text;


namespace Implode
{
	public class AboutView : itrBaseView
	{
		public bool IsLoaded{
			get{ return m_bLoaded; }
		}
		
		/// <summary>
		/// The sender must be a button whose parent is an AboutView; both casts throw on any other
		/// object.
		/// </summary>
		public static void backPressed(System.Object sender)
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			AboutView pAboutView = (AboutView)pButton.getParent();
			
			syveTiaManager.getInstance().soundMenuBack();
			
			pAboutView.close();
		}
	
		public static AboutView createInstance()
		{
			AboutView pView = new AboutView();
			
			if(pView == null)
				return null;

			// The handler is keyed by the hash of the string "backPressed" and is registered
			// before the HUD view is loaded.
			pView.setFunction(backPressed, elvevioHash.hashValue("backPressed"));

			syveTiaManager.getInstance().LoadHudView(pView, EngineManager.Instance.getUiConfigFilename(25));
	
			return pView;
		}
		
		public override void Render ()
		{
			base.Render ();
		}
		
		public override void ClearObjects()
		{
			base.ClearObjects ();			
			m_pScrollView = null;
			m_pTxtCredits = null;
			m_bLoaded = false;
		}
		
		public override void LoadData(FileIO pFile)
		{
			// Without this guard, a second load would push another scroll view for rendering and
			// input on top of the first.
			if(m_bLoaded) return;
			base.LoadData (pFile);		
			//update widgets
			itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btBack"));
			pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));
			
			// Creates the scrollview
			m_pScrollView = itrUIObjectScrollView.createInstance(this,new Vector2(400,290),new Vector2(MainApp.getInstance.getActualScreenWidthHalf()+10,MainApp.getInstance.getActualScreenHeightHalf()));
			
            PushViewRender(m_pScrollView);
            PushViewInput(m_pScrollView);
			
			// Setup languages
			CultureInfo language = CultureInfo.CurrentCulture;
            // Takes the first two letters of the culture name: "fr-FR" gives "fr", so the file
            // tried is "aboutfr.txt".
            String langCode = language.Name.Substring(0, 2);

            // Sets the Full text
            String text = null;
			
			if(langCode=="en"){
				// English text then we open the english text file.
	            ELVEVIO.elvevioFileStream pStream = ELVEVIO.elvevioFileStream.createInstance("about.txt", elvevioFileStream.eAccessMode.MODE_READ);
	            if (pStream != null)
	            {
	                // Reads the whole file into a buffer sized from the stream and decodes it as
	                // UTF-8. If no file opens, text stays null.
	                byte[] buffer = new byte[pStream.size()];
	                pStream.readBuffer(buffer, (uint)pStream.size());
	                text = System.Text.Encoding.UTF8.GetString(buffer, 0, pStream.size());
	                pStream.close();
	            }

			}else{
	            ELVEVIO.elvevioFileStream pStream = ELVEVIO.elvevioFileStream.createInstance("about"+langCode+".txt", elvevioFileStream.eAccessMode.MODE_READ);
	            if (pStream != null)
	            {
	                byte[] buffer = new byte[pStream.size()];
	                pStream.readBuffer(buffer, (uint)pStream.size());
	                text = System.Text.Encoding.UTF8.GetString(buffer, 0, pStream.size());
	                pStream.close();
	            }
	            else
	            {
	                // File not found, then we use the English text.
	                // The English text file is called "about.txt", and the name for any other languages
	                // adds the language code, ex: "aboutit.txt", "aboutfr.txt", ...
	                ELVEVIO.elvevioFileStream pStream2 = ELVEVIO.elvevioFileStream.createInstance("about.txt", elvevioFileStream.eAccessMode.MODE_READ);
	                if (pStream2 != null)
	                {
	                    byte[] buffer = new byte[pStream2.size()];
	                    pStream2.readBuffer(buffer, (uint)pStream2.size());
	                    text = System.Text.Encoding.UTF8.GetString(buffer, 0, pStream2.size());
	                    pStream2.close();
	                }
	            }
			}

            // Creates the text area
			int sz = 10;
            // The text object's capacity is the text length, or 10 when no file could be read.
            if (text != null) sz = text.Length;

            m_pTxtCredits = itrUIObjectText.createInstance(sz, m_pScrollView);
            m_pTxtCredits.setFrame(m_pScrollView.getDimensions().X, m_pScrollView.getDimensions().Y);
			m_pTxtCredits.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			m_pTxtCredits.setAlignment(Font.Alignment.ALIGN_CENTER);
            // The text is rotated 90 degrees, so its render height runs along the scroll view's X
            // dimension. The centre and content size therefore pair render height with X.
            m_pTxtCredits.setRotation(90);
			m_pTxtCredits.setFont(2);
			m_pTxtCredits.setText(text);
			m_pTxtCredits.setCenter( m_pTxtCredits.getRenderHeight()/2, m_pScrollView.getDimensions().X/2 - 10);
			
			// The content size is the render height plus 20 pixels by the view's X dimension: a
			// render height of 600 gives 620.
			m_pScrollView.AddSubview(m_pTxtCredits, true, false);
            // We need to add 20pix.
			m_pScrollView.setContentSize(m_pTxtCredits.getRenderHeight()+20,m_pScrollView.getDimensions().X);
			
			// We are Loaded
			m_bLoaded = true;
		}
		
		public override void initImages()
		{
			base.initImages ();
		}
		
		public override void releaseImages()
		{
			base.releaseImages ();	
		}

		public override void close()
		{
			// Physics input is turned back on before the base view closes.
			PhysicsView.getInstance().PhysInput = true;
			base.close();
		}
		
		public override void onDeviceButtonBack()
		{
            // The device back key goes through the same handler as the on-screen back button.
            backPressed(getButtonByName(elvevioHash.hashValue("m_btBack")));
		}
		// variables

		bool m_bLoaded;
		itrUIObjectText m_pTxtCredits;
		itrUIObjectScrollView m_pScrollView;
	}
}
