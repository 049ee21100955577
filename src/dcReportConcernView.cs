/*
 * Lets a player report a concern about a zone: it collects a comment of at least 8 characters and
 * an optional email, checks them, then sends a report-concern request through LevelShare and shows
 * the outcome in the shared generic popup. LoadData builds the widgets once, initImages resets
 * them each time the view is set up, and onKeyboardClosed resizes the scrollable comment area to
 * fit the typed text. Buttons reach static handlers registered in createInstance, and each handler
 * finds the view through the button's parent. requestComplete replaces the connecting popup with a
 * result popup, and only on success does OK on that popup close the view.
 */
namespace Implode
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    public class dcReportConcernView : itrBaseView, dsrProtocol, dcGenericPopupDelegate, itrUIObjectTextBoxDelegate
    {
        /// <summary>
        /// Guards LoadData so the widgets are built only once; ClearObjects resets it so the next
        /// LoadData rebuilds them.
        /// </summary>
        private bool m_bLoaded;
        /// <summary>
        /// This and m_sCreatorName are copied into the request as they stand when Send is pressed.
        /// </summary>
        public string m_sZoneName;
        public string m_sCreatorName;
        private itrUIObjectButton m_pBtnDone;
        private itrUIObjectTextBox m_pTxtBoxEmail;
        private itrUIObjectScrollView m_pCommentView;
        private itrUIObjectTextBox m_pCommentTextBox;
        private itrUIObjectText m_pWarningText;
        /// <summary>
        /// Holds the sender of the request in flight; requestComplete and close both drop it.
        /// </summary>
        private LevelShare m_pLevelShare;

        public void popupCancelPressed()
        {
        }

        /// <summary>
        /// Only reached after a successful send, because requestComplete sets this view as the
        /// popup callback for return code 0 and sets it to null for failures.
        /// </summary>
        public void popupOkPressed()
        {
            this.close();
        }

        /// <summary>
        /// Puts the email text box ahead of the m_imgTextBoxBg image in both the render list and
        /// the input list, so the two orders stay consistent.
        /// </summary>
        public override void PushCommonElementsFront()
        {
            base.PushViewRenderBefore(this.m_pTxtBoxEmail, base.getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgTextBoxBg")));
            base.PushViewInputBefore(this.m_pTxtBoxEmail, base.getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgTextBoxBg")));
        }

        public override void Render()
        {
            base.Render();
        }

        public void requestComplete(int returnCode, byte[] data, uint additionalInfo)
        {
            dcGenericPopupView genericPopupView;
            // Removes the top view, which is the connecting popup that sendPressed pushed before
            // sending.
            ViewManager.getInstance().popView();
            switch (returnCode)
            {
                // Both codes show the can't-connect popup; unlike the other branches, this one
                // does not check the popup for null.
                case -408:
                case -401:
                    syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_CONNECT);
                    syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                    ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
                    break;

                case 0:
                    genericPopupView = syveTiaManager.getInstance().GenericPopupView;
                    if (genericPopupView != null)
                    {
                        genericPopupView.setPopupType(ePopupType.POPUP_SUCCESS);
                        genericPopupView.m_pCallback = this;
                        ViewManager.getInstance().pushView(genericPopupView, false);
                    }
                    break;

                // Any code other than the three above counts as failure, and no callback is set,
                // so the view stays open.
                default:
                    genericPopupView = syveTiaManager.getInstance().GenericPopupView;
                    if (genericPopupView != null)
                    {
                        genericPopupView.setPopupType(ePopupType.POPUP_FAILED);
                        genericPopupView.m_pCallback = null;
                        ViewManager.getInstance().pushView(genericPopupView, false);
                    }
                    break;
            }
            this.m_pLevelShare = null;
        }

        /// <summary>
        /// The sender must be a button whose parent is this view, or the casts throw;
        /// onDeviceButtonBack reuses this handler by passing the Cancel button.
        /// </summary>
        public static void cancelPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcReportConcernView parent = (dcReportConcernView) button.getParent();
            syveTiaManager.getInstance().soundMenuBack();
            parent.close();
        }

        /// <summary>
        /// The email box and Done button are kept because they are not rebuilt by LoadData; the
        /// email box is created in createInstance.
        /// </summary>
        public override void ClearObjects()
        {
            base.ClearObjects();
            this.m_pWarningText = null;
            this.m_pCommentTextBox = null;
            this.m_pCommentView = null;
            this.m_bLoaded = false;
        }

        public override void close()
        {
            // Input is handed back to the physics view whenever this view closes, whether by
            // Cancel, the back button or OK on the success popup.
            PhysicsView.getInstance().PhysInput = true;
            this.m_pLevelShare = null;
            base.close();
        }

        public static dcReportConcernView createInstance()
        {
            dcReportConcernView view = new dcReportConcernView();
            if (view == null)
            {
                return null;
            }
            // Registers the three static handlers under the hashes of their names.
            view.setFunction(sendPressed, ELVEVIO.elvevioHash.hashValue("sendPressed"));
            view.setFunction(cancelPressed, ELVEVIO.elvevioHash.hashValue("cancelPressed"));
            view.setFunction(donePressed, ELVEVIO.elvevioHash.hashValue("donePressed"));
            view.m_bOpaque = true;
            // The email box is created here rather than in LoadData, so it survives ClearObjects.
            // Its 90-degree rotation matches the comment box, which is why widths and heights are
            // swapped throughout this class.
            view.m_pTxtBoxEmail = itrUIObjectTextBox.createInstance(view, 0x19, new Microsoft.Xna.Framework.Vector2(320f, 60f), new Microsoft.Xna.Framework.Vector2(380f, 390f));
            view.m_pTxtBoxEmail.setRotation(90f);
            return view;
        }

        public static void donePressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcReportConcernView parent = (dcReportConcernView) button.getParent();
            syveTiaManager.getInstance().soundMenuForward();
            // Only hides the button; LoadData has already hidden and disabled it, and nothing in
            // this class shows it again.
            parent.m_pBtnDone.setHidden(true);
        }

        /// <summary>
        /// Needs LoadData to have run first, since the comment widgets and warning text are null
        /// until then.
        /// </summary>
        public override void initImages()
        {
            base.initImages();
            this.m_pWarningText.setHidden(false);
            this.m_pTxtBoxEmail.setText(null);
            this.m_pCommentTextBox.setText(null);
            this.m_pCommentTextBox.setDefaultText(null);
            // Content size takes the view's dimensions in swapped order to fit the rotated layout,
            // and the text box is recentred at half of those dimensions.
            this.m_pCommentView.setContentSize(this.m_pCommentView.getDimensions().Y, this.m_pCommentView.getDimensions().X);
            this.m_pCommentTextBox.setFrame(this.m_pCommentView.getDimensions().X, this.m_pCommentView.getDimensions().Y);
            this.m_pCommentTextBox.setPosition(new Vector2(this.m_pCommentView.getDimensions().Y / 2f, this.m_pCommentView.getDimensions().X / 2f));
            this.m_pCommentTextBox.setTextPosition((float) (this.m_pCommentTextBox.getTextRenderHeight() / 2), 0f);
            // Scrolls back to the top so a new report starts from an empty, unscrolled box.
            this.m_pCommentView.setContentOffset(0f, 0f);
        }

        public bool IsLoaded
        {
            get
            {
                return this.m_bLoaded;
            }
        }

        public override void LoadData(FileIO pFile)
        {
            itrUIObjectButton buttonByName;
            if (!this.m_bLoaded)
            {
                base.LoadData(pFile);
                // Only the Cancel and Done buttons are kept after their titles are set.
                buttonByName = base.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btSend"));
                buttonByName = base.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel"));
                buttonByName.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));
                this.m_pBtnDone = base.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btDone"));
                this.m_pBtnDone.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_DONE));
                this.m_pBtnDone.setHidden(true);
                this.m_pBtnDone.setEnable(false);
                itrUIObjectText textByName = base.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
                textByName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_REPORT_CONCERN).ToUpper());
                textByName = base.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtEmailLabel"));
                this.m_pWarningText = base.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtWarning"));
                itrUIObjectImage imageByName = base.getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgCommentBorder"));
                // The scroll view is 50 smaller in X and 30 smaller in Y than the comment border
                // image at the same position; for example, a 400 by 200 border gives 350 by 170.
                this.m_pCommentView = itrUIObjectScrollView.createInstance(this, new Vector2(imageByName.getDimensions().X - 50f, imageByName.getDimensions().Y - 30f), imageByName.getPosition());
                base.PushViewRender(this.m_pCommentView);
                base.PushViewInput(this.m_pCommentView);
                this.m_pCommentTextBox = itrUIObjectTextBox.createInstance(this, 300, this.m_pCommentView.getDimensions(), new Vector2(this.m_pCommentView.getDimensions().Y / 2f, this.m_pCommentView.getDimensions().X / 2f));
                this.m_pCommentTextBox.setRotation(90f);
                this.m_pCommentTextBox.setAlignment(Font.Alignment.ALIGN_LEFT);
                this.m_pCommentTextBox.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
                this.m_pCommentTextBox.setTextPosition(this.m_pCommentView.getDimensions().Y / 2f, 0f);
                // Routes keyboard results to onKeyboardClosed.
                this.m_pCommentTextBox.m_pCallback = this;
                this.m_pCommentView.AddSubview(this.m_pCommentTextBox, true, true);
                this.m_bLoaded = true;
            }
        }

        /// <summary>
        /// Non-null text hides the warning and sets the first content-size component to the larger
        /// of the text's render height and the view's Y size. For a view Y of 170, a render height
        /// of 260 gives 260 and scrolls, while 120 gives 170. Null text resets the content size to
        /// the view's dimensions in unswapped order.
        /// </summary>
        public void onKeyboardClosed(itrUIObjectTextBox sender, string text)
        {
            if (text != null)
            {
                this.m_pWarningText.setHidden(true);
                this.m_pCommentView.setContentSize(Math.Max((float) this.m_pCommentTextBox.getTextRenderHeight(), this.m_pCommentView.getDimensions().Y), this.m_pCommentView.getDimensions().X);
                this.m_pCommentTextBox.setFrame(this.m_pCommentTextBox.getDimensions().X, this.m_pCommentView.getContentSize().Y);
                this.m_pCommentTextBox.setPosition(new Vector2(this.m_pCommentTextBox.getDimensions().Y / 2f, this.m_pCommentTextBox.getDimensions().X / 2f));
                this.m_pCommentTextBox.setTextPosition((float) (this.m_pCommentTextBox.getTextRenderHeight() / 2), 0f);
                this.m_pCommentView.setContentOffset(0f, 0f);
            }
            else
            {
                this.m_pCommentView.setContentSize(this.m_pCommentView.getDimensions().X, this.m_pCommentView.getDimensions().Y);
            }
        }

        public override void onDeviceButtonBack()
        {
            // Treats the device back button exactly like Cancel.
            cancelPressed(base.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel")));
        }

        public override void releaseImages()
        {
            base.releaseImages();
        }

        /// <summary>
        /// Checks run in order: networking allowed, then comment length, then email format if an
        /// email was typed. Each failure shows a popup and sends nothing.
        /// </summary>
        public static void sendPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcReportConcernView parent = (dcReportConcernView) button.getParent();
            dcGenericPopupView genericPopupView = syveTiaManager.getInstance().GenericPopupView;
            syveTiaManager.getInstance().soundMenuForward();
            // This popup is pushed without a null check, unlike the later ones.
            if (!MainApp.bNetworkCallsAllowed)
            {
                genericPopupView.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(genericPopupView, true);
            }
            else
            {
                // Comments under 8 characters fail. For example, "too bad" has 7 characters and is
                // rejected.
                if ((parent.m_pCommentTextBox.getString() == null) || (parent.m_pCommentTextBox.getString().Length < 8))
                {
                    if (genericPopupView != null)
                    {
                        genericPopupView.setPopupType(ePopupType.POPUP_FAILED);
                        ViewManager.getInstance().pushView(genericPopupView, false);
                    }
                }
                else
                {
                    Request request;
                    // An empty email skips validation and is sent as null, so the email is
                    // optional.
                    bool flag = (parent.m_pTxtBoxEmail.getString() == null) || (parent.m_pTxtBoxEmail.getString().Length == 0);
                    if (!flag)
                    {
                        string input = parent.m_pTxtBoxEmail.getString();
                        string pattern = @"^[-a-zA-Z0-9][-.a-zA-Z0-9]*@[-.a-zA-Z0-9]+(\.[-.a-zA-Z0-9]+)*\.
                 (com|edu|info|gov|int|mil|net|org|biz|name|museum|coop|aero|pro|tv|[a-zA-Z]{2})$";
                        Regex regex = new Regex(pattern, RegexOptions.IgnorePatternWhitespace);
                        bool flag2 = false;
                        flag2 = !string.IsNullOrEmpty(input) && regex.IsMatch(input);
                        if (!flag2)
                        {
                            if (genericPopupView != null)
                            {
                                genericPopupView.setPopupType(ePopupType.POPUP_FAILED);
                                ViewManager.getInstance().pushView(genericPopupView, false);
                            }
                            // The view stays open, so the user can correct the email and press
                            // Send again.
                            return;
                        }
                    }
                    if (genericPopupView != null)
                    {
                        genericPopupView.setPopupType(ePopupType.POPUP_CONNECTING);
                        genericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_CONNECTING_5));
                        // requestComplete relies on this popup being the top view when it pops.
                        ViewManager.getInstance().pushView(genericPopupView, true);
                    }
                    parent.m_pLevelShare = null;
                    // A new LevelShare is made for each send, and this view is passed as the
                    // target, so requestComplete is called on it.
                    parent.m_pLevelShare = LevelShare.createInstance();
                    (request = Request.createInstance()).eRequest = eLS_RequestType.LS_REQ_REPORT_CONCERN;
                    request.strEmail = flag ? null : parent.m_pTxtBoxEmail.getString();
                    // The comment text goes out as the UTF-8 encoded post body.
                    request.dataToPost = Encoding.UTF8.GetBytes(parent.m_pCommentTextBox.getString());
                    request.strCreator = parent.m_sCreatorName;
                    request.strZoneName = parent.m_sZoneName;
                    parent.m_pLevelShare.sendRequest(request, parent);
                    request = null;
                }
            }
        }
    }
}
