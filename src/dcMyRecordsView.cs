/*
 * Builds and fills a records screen from the shared save game. It shows a progress rank chosen
 * from total payout and three summary lines. Below them it stacks per-zone payout lines, per-zone
 * S-grade counts and one line per finished project, all inside a scroll view. createInstance
 * registers the two button callbacks and makes the label lists; LoadData then creates every label
 * and the scroll view once, and initImages calls updateScreen to fill and position them.
 * ClearObjects drops those objects and resets the loaded flag so a later LoadData rebuilds them.
 */
namespace Implode
{
    public class dcMyRecordsView : Implode.itrBaseView
    {
        /// <summary>
        /// Each value is the lowest total payout that earns a progress tier. updateScreen tests
        /// them from the lowest upward, so a total below KEEPBLASTIN shows the greenhorn text and a
        /// total of 800000 or more shows the developer text.
        /// </summary>
        private enum ePayoutProgressRange : int
        {
            PAYOUT_PROGRESS_DEV = 800000,

            PAYOUT_PROGRESS_KING = 700000,

            PAYOUT_PROGRESS_EXPERT = 500000,

            PAYOUT_PROGRESS_UNBELIEVABLE = 300000,

            PAYOUT_PROGRESS_KEEPBLASTIN = 100000,

            PAYOUT_PROGRESS_GREENHORN = 0,
        }

        /// <summary>
        /// Set at the end of LoadData and cleared by ClearObjects; while true, LoadData returns at
        /// once so labels are not created twice.
        /// </summary>
        private bool m_bLoaded;

        private Implode.itrUIObjectText m_pTxtProgress;

        private Implode.itrUIObjectText m_pTxtNoHighScores;

        private Implode.itrUIObjectScrollView m_pScrollView;

        private Implode.itrUIObjectText m_pTxtPayoutLabel;

        private Implode.itrUIObjectText m_pTxtProjectsClearLabel;

        private Implode.itrUIObjectText m_pTxtSGradesLabel;

        /// <summary>
        /// Pre-created labels indexed by zero-based zone, 15 entries after LoadData; updateScreen
        /// reuses entry i for zone i+1 instead of creating labels while filling the screen.
        /// </summary>
        private System.Collections.Generic.List<Implode.itrUIObjectText> m_pZonePayoutLabels;

        private System.Collections.Generic.List<Implode.itrUIObjectText> m_pZoneSGradeLabels;

        /// <summary>
        /// Pre-created project labels, 150 after LoadData, indexed by (zone-1)*10 + (level-1).
        /// </summary>
        private System.Collections.Generic.List<Implode.itrUIObjectText> m_pProjectLabels;

        public bool IsLoaded
        {
            get
            {
                return m_bLoaded;
            }
        }

        /// <summary>
        /// Button callback registered under the hash of "backPressed". The sender must be a button
        /// whose parent is this view, because the cast on the next line relies on it. Plays the
        /// back sound, then closes the screen.
        /// </summary>
        public static void backPressed(System.Object sender)
        {
            Implode.itrUIObjectButton btName = (Implode.itrUIObjectButton)sender;
            Implode.dcMyRecordsView screen = (Implode.dcMyRecordsView)btName.getParent();

            Implode.syveTiaManager.getInstance().soundMenuBack();
            screen.close();
        }

        /// <summary>
        /// Sets the shared popup to its clear-data type before pushing it, so the popup is already
        /// configured when it is shown over this screen.
        /// </summary>
        public static void clearDataPressed(System.Object sender)
        {
            Implode.syveTiaManager.getInstance().GenericPopupView.setPopupType(Implode.ePopupType.POPUP_CLEAR_DATA);
            Implode.ViewManager.getInstance().pushView(Implode.syveTiaManager.getInstance().GenericPopupView, true);
        }

        /// <summary>
        /// Registers both callbacks under the hashes of their names, which is how the layout's
        /// buttons find them, and creates the three label lists that LoadData later fills.
        /// </summary>
        public static Implode.dcMyRecordsView createInstance()
        {
            Implode.dcMyRecordsView result = new Implode.dcMyRecordsView();
            if (result == null)
                return null;
            result.setFunction(new Implode.FUNC_PTR(Implode.dcMyRecordsView.backPressed), ELVEVIO.elvevioHash.hashValue("backPressed"));
            result.setFunction(new Implode.FUNC_PTR(Implode.dcMyRecordsView.clearDataPressed), ELVEVIO.elvevioHash.hashValue("clearDataPressed"));
            result.m_pZonePayoutLabels = new System.Collections.Generic.List<Implode.itrUIObjectText>();
            result.m_pZoneSGradeLabels = new System.Collections.Generic.List<Implode.itrUIObjectText>();
            result.m_pProjectLabels = new System.Collections.Generic.List<Implode.itrUIObjectText>();
            result.m_bOpaque = true;
            return result;
        }

        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Empties the label lists as well as nulling references. LoadData appends to the lists and
        /// updateScreen reads them from index 0, so without this a reload would keep reading the
        /// old labels.
        /// </summary>
        public override void ClearObjects()
        {
            base.ClearObjects();
            m_pZonePayoutLabels.Clear();
            m_pZoneSGradeLabels.Clear();
            m_pProjectLabels.Clear();
            m_pTxtNoHighScores = null;
            m_pTxtProgress = null;
            m_pTxtPayoutLabel = null;
            m_pTxtProjectsClearLabel = null;
            m_pTxtSGradesLabel = null;
            m_pScrollView = null;
            m_bLoaded = false;
        }

        /// <summary>
        /// Runs once per load cycle. It takes named objects from the base layout, localises their
        /// text, creates every label updateScreen may need, and builds the scroll view they sit in.
        /// Record values are not filled here; that waits for updateScreen.
        /// </summary>
        public override void LoadData(Implode.FileIO pFile)
        {
            if (m_bLoaded)
                return;
            base.LoadData(pFile);
            Implode.itrUIObjectButton btnBack = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack"));
            btnBack.setTitle(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_BUTTON_BACK));
            btnBack = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btClearData"));
            btnBack.setTitle(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_CLEAR_DATA));
            Implode.itrUIObjectText txtTitle = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
            txtTitle.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_HDR_MY_RECORDS));
            m_pTxtNoHighScores = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtNoHighscores"));
            m_pTxtNoHighScores.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_NO_LOCAL_SCORES));
            m_pTxtProgress = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtProgress"));
            // 15 zones of 10 projects each give 150 project labels; the zone loop below creates
            // one payout and one S-grade label per zone.
            int maxProjects = 150;
            for (int i = 0; i < 15; i++)
            {
                txtTitle = Implode.itrUIObjectText.createInstance(35, this);
                txtTitle.setFont(2);
                txtTitle.setFrame(300, 20);
                txtTitle.setRotation(90);
                txtTitle.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
                m_pZonePayoutLabels.Add(txtTitle);
                txtTitle = Implode.itrUIObjectText.createInstance(35, this);
                txtTitle.setFont(2);
                txtTitle.setFrame(300, 20);
                txtTitle.setRotation(90);
                txtTitle.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
                m_pZoneSGradeLabels.Add(txtTitle);
            }
            for (int i = 0; i < maxProjects; i++)
            {
                txtTitle = Implode.itrUIObjectText.createInstance(35, this);
                txtTitle.setFont(2);
                txtTitle.setFrame(300, 20);
                txtTitle.setRotation(90);
                txtTitle.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
                m_pProjectLabels.Add(txtTitle);
            }
            // The three summary labels sit at fixed positions 10, 30 and 50 along the stacking
            // axis, ahead of the per-zone rows that updateScreen starts at 80.
            m_pTxtPayoutLabel = Implode.itrUIObjectText.createInstance(25, this);
            m_pTxtPayoutLabel.setFont(2);
            m_pTxtPayoutLabel.setFrame(300, 20);
            m_pTxtPayoutLabel.setCenter(10, 0);
            m_pTxtPayoutLabel.setRotation(90);
            m_pTxtPayoutLabel.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
            m_pTxtProjectsClearLabel = Implode.itrUIObjectText.createInstance(25, this);
            m_pTxtProjectsClearLabel.setFont(2);
            m_pTxtProjectsClearLabel.setFrame(300, 20);
            m_pTxtProjectsClearLabel.setCenter(30, 0);
            m_pTxtProjectsClearLabel.setRotation(90);
            m_pTxtProjectsClearLabel.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
            m_pTxtSGradesLabel = Implode.itrUIObjectText.createInstance(25, this);
            m_pTxtSGradesLabel.setFont(2);
            m_pTxtSGradesLabel.setFrame(300, 20);
            m_pTxtSGradesLabel.setCenter(50, 0);
            m_pTxtSGradesLabel.setRotation(90);
            m_pTxtSGradesLabel.setTextAlignment(Implode.Font.TextAlignment.ALIGN_TEXT_LEFT);
            Implode.itrUIObjectImage imgBorder = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBorder"));
            // The scroll view takes the border image's position and is 50 and 20 units smaller
            // than it. The content size set here is a starting value that updateScreen replaces.
            m_pScrollView = Implode.itrUIObjectScrollView.createInstance(this, new Microsoft.Xna.Framework.Vector2(imgBorder.getDimensions().X - 50, imgBorder.getDimensions().Y - 20), imgBorder.getPosition());
            m_pScrollView.setContentSize(imgBorder.getDimensions().X + 200, imgBorder.getDimensions().Y - 10);
            // Pushing the scroll view for both render and input lets it draw and scroll. The
            // summary labels are its only subviews until updateScreen adds rows.
            PushViewRender(m_pScrollView);
            PushViewInput(m_pScrollView);
            m_pScrollView.AddSubview(m_pTxtPayoutLabel, true, false);
            m_pScrollView.AddSubview(m_pTxtProjectsClearLabel, true, false);
            m_pScrollView.AddSubview(m_pTxtSGradesLabel, true, false);
            m_bLoaded = true;
        }

        public override void PushCommonElementsFront()
        {
        }

        /// <summary>
        /// Refills the screen each time images are initialised, so it reflects the save game as it
        /// is at that moment.
        /// </summary>
        public override void initImages()
        {
            base.initImages();
            updateScreen();
        }

        public override void releaseImages()
        {
            base.releaseImages();
            clearScrollView();
        }

        /// <summary>
        /// Re-enables physics-view input before the base close runs.
        /// </summary>
        public override void close()
        {
            Implode.PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        /// <summary>
        /// Routes the device back key through the same handler as the on-screen back button. It
        /// passes that button so the parent cast in backPressed works.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            Implode.dcMyRecordsView.backPressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack")));
        }

        /// <summary>
        /// Fills all text from the save game and lays the rows out from top to bottom. Needs
        /// LoadData to have run, since every label and the scroll view come from there.
        /// </summary>
        public void updateScreen()
        {
            Implode.dcSaveGame saveGame = Implode.syveTiaManager.getInstance().GetCommon().m_pSaveGame;
            // Walks the tier thresholds from the lowest upward. For example, a total payout of
            // 250000 fails the first test (not below 100000) and passes the second (below 300000),
            // giving the keep-blastin text.
            if (saveGame.m_iTotalPayout < (int)Implode.dcMyRecordsView.ePayoutProgressRange.PAYOUT_PROGRESS_KEEPBLASTIN)
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_GREENHORN));
            else if (saveGame.m_iTotalPayout < (int)Implode.dcMyRecordsView.ePayoutProgressRange.PAYOUT_PROGRESS_UNBELIEVABLE)
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_KEEPBLASTIN));
            else if (saveGame.m_iTotalPayout < (int)Implode.dcMyRecordsView.ePayoutProgressRange.PAYOUT_PROGRESS_EXPERT)
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_UNBELIEVABLE));
            else if (saveGame.m_iTotalPayout < (int)Implode.dcMyRecordsView.ePayoutProgressRange.PAYOUT_PROGRESS_KING)
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_EXPERT));
            else if (saveGame.m_iTotalPayout < (int)Implode.dcMyRecordsView.ePayoutProgressRange.PAYOUT_PROGRESS_DEV)
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_KING));
            else
                m_pTxtProgress.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_PROGRESS_DEVELOPER));
            // With no payout at all, the scroll view is hidden and disabled and the no-scores
            // message is shown instead; the row loops below still run.
            if (saveGame.m_iTotalPayout == 0)
            {
                m_pScrollView.setHidden(true);
                m_pScrollView.setEnable(false);
                m_pTxtNoHighScores.setHidden(false);
            }
            else
            {
                // Payout amounts go through convertToDollarString, while counts are appended as
                // plain integers.
                m_pTxtPayoutLabel.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_LEADERBOARD_PAYOUT) + ": " + Implode.syveTiaManager.getInstance().GetCommon().convertToDollarString(saveGame.m_iTotalPayout));
                m_pTxtPayoutLabel.setCenter(10, 0);
                m_pTxtProjectsClearLabel.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_PROJECTS_CLEARED) + ": " + saveGame.m_iSuccessfulDemos);
                m_pTxtProjectsClearLabel.setCenter(30, 0);
                m_pTxtSGradesLabel.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_LEADERBOARD_APLUS) + ": " + saveGame.m_iGrade_S_Demos);
                m_pTxtSGradesLabel.setCenter(50, 0);
                m_pTxtNoHighScores.setHidden(true);
                m_pScrollView.setHidden(false);
                m_pScrollView.setEnable(true);
            }
            // Rows advance by spaceY (20) from 80. With zones 1 and 2 both scored, payout rows sit
            // at 80 and 100 and curY ends at 120. S-grade rows then start one gap later, at 140
            // and 160, and project rows start at 200. Labels are indexed by zone, so zonesUnlocked
            // must stay at most 15 for the lookups to stay within the lists.
            int zonesUnlocked = saveGame.getZoneUnlockCount();
            int projectCount = 0;
            System.String levelId;
            Implode.itrUIObjectText txtProject = null;
            float curY = 80;
            float sGradeY = curY;
            float projectY = sGradeY;
            float spaceY = 20;
            for (int i = 0; i < zonesUnlocked; i++)
            {
                // Zones with a zero score get no row in any of the three sections. getZoneScore
                // takes the one-based zone number.
                if (saveGame.getZoneScore(i + 1) != 0)
                {
                    txtProject = m_pZonePayoutLabels[i];
                    txtProject.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_ZONE) + " " + (i + 1) + " " + Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_PAYOUT) + ": " + Implode.syveTiaManager.getInstance().GetCommon().convertToDollarString(saveGame.getZoneScore(i + 1)));
                    txtProject.setCenter(curY, 0);
                    m_pScrollView.AddSubview(txtProject, true, false);
                    curY += spaceY;
                }
            }
            sGradeY = curY + spaceY;
            for (int i = 0; i < zonesUnlocked; i++)
            {
                if (saveGame.getZoneScore(i + 1) != 0)
                {
                    txtProject = m_pZoneSGradeLabels[i];
                    txtProject.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_ZONE) + " " + (i + 1) + " " + Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_LEADERBOARD_APLUS) + ": " + saveGame.getZoneSGradeCount(i + 1));
                    txtProject.setCenter(sGradeY, 0);
                    m_pScrollView.AddSubview(txtProject, true, false);
                    sGradeY += spaceY;
                }
            }
            projectY = sGradeY + spaceY;
            for (int i = 0; i < zonesUnlocked; i++)
            {
                if (saveGame.getZoneScore(i + 1) != 0)
                {
                    // Each zone holds ten projects. projectCount is the one-based overall project
                    // number; for example, zone 2 (i = 1) level 3 gives 13 and label index 12.
                    for (int l = 0; l < 10; l++)
                    {
                        projectCount = i * 10 + l + 1;
                        // Level numbers below 10 are zero-padded to two digits, so zone 2 level 3
                        // becomes "project_2_03.phys" and level 10 becomes "project_2_10.phys".
                        // The hash of that name is the key passed to the save game.
                        if (l + 1 < 10)
                            levelId = "project_" + (i + 1) + "_0" + (l + 1) + ".phys";
                        else
                            levelId = "project_" + (i + 1) + "_" + (l + 1) + ".phys";
                        Implode.dcSaveGame.dcSaveLevel level = saveGame.UnlockLevel(ELVEVIO.elvevioHash.hashValue(levelId));
                        // Only levels whose state is 1 get a row; other levels leave their label
                        // unused and add no height.
                        if (level.levelState == 1)
                        {
                            txtProject = m_pProjectLabels[projectCount - 1];
                            txtProject.setText(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_HUD_PROJECT) + " " + level.zoneId + "-" + level.levelId + ": " + Implode.syveTiaManager.getInstance().GetCommon().convertToDollarString(level.highestScoreAchieved) + ", " + Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_RECORDS_GRADE) + " " + Implode.syveTiaManager.getInstance().GetCommon().getGradeString((Implode.dcCommon.eDemolitionGrade)level.levelGrade));
                            txtProject.setCenter(projectY, 0);
                            m_pScrollView.AddSubview(txtProject, true, false);
                            projectY += spaceY;
                        }
                    }
                    // One extra gap after each scored zone's project block separates it from the
                    // next zone's rows.
                    projectY += spaceY;
                }
            }
            // The content length is set to the final row position, so the scroll range grows with
            // the number of rows written.
            m_pScrollView.setContentSize(projectY, m_pScrollView.getDimensions().X);
        }

        private void clearScrollView()
        {
        }
    }
}
