/*
 * Shows the player's achievements as a scrolling list by serving as its own table-view delegate.
 * createInstance points the inherited delegate at the instance before setup runs, so the base
 * class can size the content from numberOfRowsInSection and heightForRowAtIndexPath. Each row is
 * filled by cellForRowAtIndexPath, which reuses a pooled cell under one identifier or makes a new
 * one. It then copies the matching achievement into that cell and refreshes it. There is one
 * section, no headers and no action on selection.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    public class dcAchievementsTableView : itrUIObjectTableView, itrUIObjectTableViewDelegate
    {
         private float m_fCellHeight;

        protected dcAchievementsTableView(itrHudView pParent, Vector2 dimensions, Vector2 center) : base(pParent, dimensions, center) 
        {

        }

        public static dcAchievementsTableView createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center)
        {
            dcAchievementsTableView pInstance = new dcAchievementsTableView(pParent, dimensions, center);
            if (pInstance == null) 
                return null;
            pInstance.m_pDelegate = pInstance;

            // The delegate is set before setup because setup asks it for row counts and heights. A
            // later setCellHeight call changes the content length only on the next setup or
            // reloadData.
            pInstance.m_fCellHeight = 100f;

            pInstance.setup(true);
            return pInstance;
        }

        public override void Render()
        {
            base.Render();
        }

        public void setCellHeight(float fCellHeight)
        {
            m_fCellHeight = fCellHeight;
        }

        public float getCellHeight()
        {
            return m_fCellHeight;
        }

        // returns the dequeued cell
        #region TableViewDelegate
        public itrUIObjectTableViewCell cellForRowAtIndexPath(int iRow, int iSection)
        {
            itrUIObjectTableViewCell cell = null;

            // Every row uses the same identifier, so all achievement cells share one pool. Dequeue
            // returns null when no such pool exists yet or when every cell in it is showing
            // another row; a new cell is made in that case.
            uint iCellIdentifier = ELVEVIO.elvevioHash.hashValue("AchievementCell");
            cell = dequeueReusableCellWithIdentifier(iCellIdentifier, iRow, iSection);
            if (cell == null)
            {
                // create reusable cell with identifier
                cell = dcAchievementsTableViewCell.createInstance(this, iCellIdentifier);
            }

            dcAchievementsTableViewCell pAchievementsCell = (dcAchievementsTableViewCell)cell;
            string sName = pAchievementsCell.m_sName;
            string sDescription = pAchievementsCell.m_sDescription;
            bool bHighlight = pAchievementsCell.getShouldHighlight();

            Microsoft.Xna.Framework.GamerServices.AchievementCollection pCollection = syveTiaManager.getInstance().AchievementsView.getAchievementCollection();
            // A missing collection, or a row past its end, leaves the reused cell with whatever
            // text it last held. An earned achievement shows its description and an unearned one
            // shows its how-to-earn text.
            if (pCollection != null && iRow < pCollection.Count)
            {
                Microsoft.Xna.Framework.GamerServices.Achievement pAchievement = pCollection[iRow];
                pAchievementsCell.m_bEarned = pAchievement.IsEarned;
                if (pAchievement.IsEarned)
                    pAchievementsCell.m_sDescription = pAchievement.Description;
                else
                    pAchievementsCell.m_sDescription = pAchievement.HowToEarn;
                pAchievementsCell.m_sName = pAchievement.Name;
                pAchievementsCell.m_iGamerScore = pAchievement.GamerScore;
            }
            pAchievementsCell.updateScreen();

            return cell;
        }

        public float heightForRowAtIndexPath(int iRow, int iSection)
        {
            return m_fCellHeight;
        }

        public itrBaseUIObject viewForHeaderInSection(int iSection)
        {
            return null;
        }

        #endregion

        #region TableViewDataSource

        public void didSelectRowAtIndexPath(int iRow, int iSection)
        { 
        }

        #endregion

        public int numberOfRowsInSection(int iSection)
        {
            // The section index is ignored, so the single section holds every achievement.
            return syveTiaManager.getInstance().AchievementsView.getAchievementCount();
        }

        public int numberOfSectionsInTableView()
        {
            return 1;
        }
    }
}
