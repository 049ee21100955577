using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ELVEVIO;

#if WINDOWS_PHONE
using MainApp = Implode.MainPhoneApp;
#else
using MainApp = Implode.MainXBoxApp;
#endif

namespace Implode
{
	public class dcUpsellPopup : itrBaseView
	{
		public enum eUpsellState
		{
			UPSELL_STATE_NORMAL,
			UPSELL_STATE_DOWNLOADS,
			UPSELL_STATE_SUBMIT_SCORE,
			UPSELL_STATE_CUSTOM_ZONES,
			UPSELL_STATE_UPLOAD_ZONE,
			UPSELL_STATE_ACHIEVEMENTS,
			UPSELL_STATE_EXITING
		};
		
		public bool IsLoaded
		{
			get
			{
				return m_bLoaded;
			}
		}
		
		static public void laterPressed(object sender)
		{
			itrUIObjectButton btn = (itrUIObjectButton)sender;
			dcUpsellPopup view = (dcUpsellPopup)btn.getParent();
			if( ViewManager.getInstance().getCurrentView() != view)
				return;
			syveTiaManager.getInstance().soundMenuBack();

			switch(view.m_eUpsellState)
			{
            case eUpsellState.UPSELL_STATE_EXITING:
                MainApp.getInstance.Exit();
                break;
			default:
                view.close();
				break;
			}
		}

		static public void purchasePressed(object sender)
		{
			syveTiaManager.getInstance().soundMenuForward();

			itrUIObjectButton btn = (itrUIObjectButton)sender;
			dcUpsellPopup view = (dcUpsellPopup)btn.getParent();
    		view.close();
			MainApp.getInstance.ShowMarketplace();
		}
		
		static public dcUpsellPopup createInstance()
		{
            dcUpsellPopup pObject = new dcUpsellPopup();
            if (pObject == null)
                return null;

			pObject.setFunction(new FUNC_PTR(laterPressed), elvevioHash.hashValue("laterPressed"));
			pObject.setFunction(new FUNC_PTR(purchasePressed), elvevioHash.hashValue("purchasePressed"));
			return pObject;
		}
		
		public override void Render ()
		{
			base.Render();
        }

		public override void ClearObjects ()
		{
			base.ClearObjects();
			m_pBtnPurchaseGame = null;
			m_pBtnLater = null;
			m_pTxtTitle = null;
			m_pTxtDescription = null;
			m_bLoaded = false;
		}
			
		public override void LoadData (FileIO pFile)
		{
            if (m_bLoaded)
                return;
            
			base.LoadData(pFile);
			
			//	the main title
			m_pTxtTitle = getTextByName(elvevioHash.hashValue("m_txtTitle"));
			m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
				
			//	the description
			m_pTxtDescription = getTextByName(elvevioHash.hashValue("m_txtDescription"));
			m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));

			m_pBtnLater = getButtonByName(elvevioHash.hashValue("m_btLater"));
			m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));

			m_pBtnPurchaseGame = getButtonByName(elvevioHash.hashValue("m_btPurchase"));
			m_pBtnPurchaseGame.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UNLOCK_FULL));
			
			m_bLoaded = true;
        }

		public override void initImages ()
		{
			base.initImages();
		}
		       
		public override void releaseImages ()
		{
			base.releaseImages();
		}
		
		public override void close ()
		{
            ResetInput();
            PhysicsView.getInstance().PhysInput = true;
			setPopupState(eUpsellState.UPSELL_STATE_NORMAL);
			base.close();
		}
		
		public override void onDeviceButtonBack ()
		{
			if(m_eUpsellState == eUpsellState.UPSELL_STATE_EXITING)
			{
				MainApp.getInstance.Exit();
				return;
			}
			syveTiaManager.getInstance().soundMenuBack();
			close();
		}
				
		public void setPopupState(eUpsellState eState)
		{
			m_eUpsellState = eState;
			switch(m_eUpsellState)
			{
			case eUpsellState.UPSELL_STATE_NORMAL:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
				break;
			case eUpsellState.UPSELL_STATE_SUBMIT_SCORE:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_TRIAL_SUBMIT_SCORE));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
				break;
			case eUpsellState.UPSELL_STATE_CUSTOM_ZONES:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_TRIAL_CUSTOM_LEVELS));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
				break;
			case eUpsellState.UPSELL_STATE_UPLOAD_ZONE:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
				break;
			case eUpsellState.UPSELL_STATE_ACHIEVEMENTS:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_TRIAL_ACHIEVEMENT));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper());
                break;
			case eUpsellState.UPSELL_STATE_EXITING:
				m_pBtnLater.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_QUIT));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL));
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper());
				break;
			case eUpsellState.UPSELL_STATE_DOWNLOADS:
				break;
			default:
				break;
			}
		}

        public void setDescriptionText(string sText)
        {
            m_pTxtDescription.setText(sText);
        }

        #region Members 

		itrUIObjectButton	m_pBtnPurchaseGame;
		itrUIObjectButton	m_pBtnLater;
		
		itrUIObjectText		m_pTxtDescription;
		itrUIObjectText		m_pTxtTitle;

		bool				m_bLoaded;
		eUpsellState		m_eUpsellState;

		#endregion
	}
}
