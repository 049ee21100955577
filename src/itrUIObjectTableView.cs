/*
 * Lays out a scrolling list whose rows run along the content's X axis. Row heights add up into
 * m_vContentSize.X and are compared against m_vDimensions.Y, which is the visible length. Touches
 * are turned into view space as (screen width − y, x). Rows come from an
 * itrUIObjectTableViewDelegate, and only a small pool of cells, kept per identifier, is placed at
 * a time. reloadData and updateVisibleCells free every pooled cell and then ask the delegate for
 * rows from a requested top row; cells reach the pool through dequeueReusableCellWithIdentifier or
 * addCell, which place them at the next bottom row. While scrolling, Update moves the offset, lets
 * checkVisibleCells refill the pool, and repositions children from their stored local centers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    public class itrUIObjectTableView : itrUIObjectScrollView
    {
        public enum eScrollPosition
		{
			TABLE_VIEW_SCROLL_POSITION_TOP = 0,
			TABLE_VIEW_SCROLL_POSITION_BOTTOM = 1
		};

        /// <summary>
        /// Holds the cells placed in the list, in the order they were filled. A refill walks rows
        /// downward from the requested top, so the indexes ascend, and checkVisibleCells reads
        /// neighbouring cells by their position here.
        /// </summary>
        protected List<itrUIObjectTableViewCell> m_pVisibleCells = null;
        /// <summary>
        /// Holds every cell ever made, keyed by identifier. Cells are never taken out of this pool;
        /// they are only flagged free through m_bInUse, and dequeue draws from this pool.
        /// </summary>
        private Dictionary<uint, List<itrUIObjectTableViewCell>> m_pCellDictionary = null;

        /// <summary>
        /// Holds the top row and section of the current fill. Before a fill, m_iCellTopRow is set
        /// to the requested top minus one, and dequeue reads that value as the sign that the next
        /// cell is the first one.
        /// </summary>
        private int m_iCellTopRow = -1;
        private int m_iCellTopSection = -1;
        private int m_iCellTopRowIndex = -1;
        /// <summary>
        /// Holds the row and section a fill starts from. setup and a resetting reload set both to
        /// 0, and updateVisibleCells sets them from the row that checkVisibleCells picks.
        /// </summary>
        private int m_iCellTopRowReq = -1;
        private int m_iCellTopSectionReq = -1;

        /// <summary>
        /// Counts the cells requested in the current fill, against the cap that reloadData derives
        /// from the visible length and the average row height.
        /// </summary>
        private int m_iCellPoolCount = 0;
        private int m_iMaxCellPoolCount = 0;

        private Vector2 m_vOldContentOffset = Vector2.Zero;
        /// <summary>
        /// Holds the row and section most recently given a cell. setupCellInitialPos sizes and
        /// places each new cell from these, so they must be advanced before it runs.
        /// </summary>
        private int m_iCellBottomRow = 0;
        private int m_iCellBottomSection = 0;

        protected itrUIObjectTableViewDelegate m_pDelegate = null;

        /// <summary>
        /// Holds the header views the delegate returned, one entry per section that has a header.
        /// Each one is added as a subview and its Y dimension is counted into the content length.
        /// </summary>
        private List<itrBaseUIObject> m_pSectionHeaders = null;

        protected itrUIObjectTableView(itrHudView pParent, Vector2 dimensions, Vector2 center) : base(pParent, dimensions, center) 
        {
        }

        public static itrUIObjectTableView createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center)
        {
            itrUIObjectTableView pInstance = new itrUIObjectTableView(pParent, dimensions, center);
            if (pInstance == null) 
                return null;
            pInstance.setup(true);
            return pInstance;
        }

        public override itrBaseUIObject.eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_TABLEVIEW;
        }

        /// <summary>
        /// Creates the lists on first use and recomputes the content length as the sum of every row
        /// height plus each header's Y dimension. Only horizontal scrolling is allowed because rows
        /// run along X. Unlike reloadData, it places no cells and does not raise the content length
        /// to the visible length.
        /// </summary>
        protected void setup(bool bInitialize = true)
        {
            if (bInitialize)
            {
                m_pVisibleCells = new List<itrUIObjectTableViewCell>();
                m_pCellDictionary = new Dictionary<uint, List<itrUIObjectTableViewCell>>();
                m_pSectionHeaders = new List<itrBaseUIObject>();

                m_bAllowScrollHorizontal = true;
                m_bAllowScrollVertical = false;

                m_iCellTopRowReq = 0;
                m_iCellTopSectionReq = m_iCellTopRowReq;
            }

            // Old headers are removed first so that a repeated call does not add them twice.
            for (int i = 0; i < m_pSectionHeaders.Count; ++i)
            {
                RemoveSubview(m_pSectionHeaders[i]);
            }
            m_pSectionHeaders.Clear();

            m_vContentSize.Y = m_vDimensions.Y;
            if (m_pDelegate != null)
            {
                int iSections = m_pDelegate.numberOfSectionsInTableView();
                int iRows = 0;
                int iRowCount = 0;

                itrBaseUIObject pSectionHeader = null;

                m_vContentSize.X = 0f;

                for (int j = 0; j < iSections; ++j)
                {
                    iRowCount = m_pDelegate.numberOfRowsInSection(j);
                    iRows += iRowCount;

                    for (int k = 0; k < iRowCount; ++k)
                    {
                        m_vContentSize.X += m_pDelegate.heightForRowAtIndexPath(k, j);
                    }

                    pSectionHeader = m_pDelegate.viewForHeaderInSection(j);
                    if (pSectionHeader != null)
                    {
                        m_pSectionHeaders.Add(pSectionHeader);
                        AddSubview(pSectionHeader, true, false);
                        m_vContentSize.X += pSectionHeader.getDimensions().Y;
                    }
                }
            }
        }

        public void reloadData()
        {
            reloadData(false);
        }

        /// <summary>
        /// Rebuilds the list. It frees every pooled cell, recomputes headers and content length,
        /// and then asks the delegate for cells from the requested top row until the pool cap or a
        /// length limit is reached. With bResetRows the fill starts at row 0 and the offset returns
        /// to the start; without it, the fill starts from the last requested top.
        /// </summary>
        public void reloadData(bool bResetRows)
        {
            // reset the dictionary
            List<itrUIObjectTableViewCell> pCellTypes = null;
            itrUIObjectTableViewCell pCell = null;

            Dictionary<uint, List<itrUIObjectTableViewCell>>.KeyCollection pKeys = m_pCellDictionary.Keys;
            for (int i = 0; i < pKeys.Count; ++i)
            {
                pCellTypes = m_pCellDictionary[pKeys.ElementAt(i)];
                pCell = null;
                for (int j = 0; j < pCellTypes.Count; ++j)
                {
                    pCell = pCellTypes[j];
                    // Freed cells stay in the dictionary. They only leave the render list and the
                    // visible list, and dequeue puts them back.
                    pCell.m_bInUse = false;
                    RemoveSubview(pCell);
                    m_pVisibleCells.Remove(pCell);
                }
            }

            if (bResetRows)
            {
                m_iCellTopRowReq = 0;
                m_iCellTopSectionReq = m_iCellTopRowReq;
            }

            m_iCellTopSection = m_iCellTopSectionReq;
            // One less than the requested top marks that no cell of this fill has been placed yet.
            // On the first cell, dequeue then sets both top and bottom to the request.
            m_iCellTopRow = m_iCellTopRowReq - 1;

            m_iCellBottomRow = 0;
            m_iCellBottomSection = 0;

            for (int i = 0; i < m_pSectionHeaders.Count; ++i)
            {
                RemoveSubview(m_pSectionHeaders[i]);
            }
            m_pSectionHeaders.Clear();

            float fTotalHeight = 0f;
            if (m_pDelegate != null)
            {
                int iSections = m_pDelegate.numberOfSectionsInTableView();
                int iRows = 0;
                int iRowCount = 0;

                itrBaseUIObject pSectionHeader = null;

                m_vContentSize.X = 0f;

                for (int j = 0; j < iSections; ++j)
                {
                    iRowCount = m_pDelegate.numberOfRowsInSection(j);
                    iRows += iRowCount;

                    for (int k = 0; k < iRowCount; ++k)
                    {
                        fTotalHeight += m_pDelegate.heightForRowAtIndexPath(k,j);
                        m_vContentSize.X += m_pDelegate.heightForRowAtIndexPath(k, j);
                    }

                    pSectionHeader = m_pDelegate.viewForHeaderInSection(j);
                    if (pSectionHeader != null)
                    {
                        m_pSectionHeaders.Add(pSectionHeader);
                        AddSubview(pSectionHeader, true, false);
                        m_vContentSize.X += pSectionHeader.getDimensions().Y;
                    }
                }

                // After this division fTotalHeight holds the average row height, which sizes the
                // pool below.
                fTotalHeight /= iRows;
            }

            // A list shorter than the view still gets one view's worth of content length. This
            // lets Update's end clamp apply, which holds the offset at 0.
            if (m_vContentSize.X < m_vDimensions.Y)
                m_vContentSize.X = m_vDimensions.Y;

            // Example: a view 480 long with ten rows each 100 long gives an average of 100 and a
            // cap of (int)4.8 + 4 = 8 cells. The fill below then stops after the eighth cell, at
            // an accumulated 800, which is below the length limit of 2 × 100 + 1000 = 1200.
            m_iMaxCellPoolCount = (int)(m_vDimensions.Y / fTotalHeight) + 4;
            m_iCellPoolCount = 0;
            if (fTotalHeight != 0f)
            {
                float fHeight = 0f;
                int iSections = m_pDelegate.numberOfSectionsInTableView();
                int iRowCount = 0;
                bool bBreak = false;
                for (int j = m_iCellTopSectionReq; j < iSections; ++j)
                {
                    iRowCount = m_pDelegate.numberOfRowsInSection(j);
                    for (int k = m_iCellTopRowReq; k < iRowCount; ++k)
                    {
                        fHeight += m_pDelegate.heightForRowAtIndexPath(k, j);
                        // The returned cell is not needed here, because fetching it through the
                        // delegate already pools, counts and places it.
                        m_pDelegate.cellForRowAtIndexPath(k, j);
                        ++m_iCellPoolCount;
                        if (m_iCellPoolCount >= m_iMaxCellPoolCount)
                        {
                            bBreak = true;
                            break;
                        }
                        if (fHeight >= ((fTotalHeight * 2f) + m_vContentSize.X))
                        {
                            bBreak = true;
                            break;
                        }
                    }
                    if (bBreak)
                        break;
                }
            }

            // Headers are placed after the cells, each one at the summed lengths of the headers
            // and rows before it.
            for (int i = 0; i < m_pSectionHeaders.Count; ++i)
            {
                setupSectionHeaderInitialPos(i);
            }

            if (bResetRows)
                setContentOffset(0f, 0f);
        }

        /// <summary>
        /// Scrolls so the given row starts at the leading edge and flags its cell to highlight. The
        /// offset is the sum of header lengths and row heights before the row. It returns without
        /// change if section is not below the section count, or if row is not below the row count
        /// of every section from 0 through section.
        /// </summary>
        public void selectRowAtIndexPath(int row, int section, bool animated, eScrollPosition scollPosition)
        {
            int iSections = m_pDelegate.numberOfSectionsInTableView();
            int iRows = 0;

            float fHeight = 0f;

            bool bExit = false;

            if (section >= iSections)
                return;

            itrBaseUIObject pSectionHeader = null;
            for (int i = 0; i <= section; ++i)
            {
                iRows = m_pDelegate.numberOfRowsInSection(i);
                if (row >= iRows)
                    return;
                if (i == section)
                    iRows = row;

                pSectionHeader = m_pDelegate.viewForHeaderInSection(i);
                if (pSectionHeader != null)
                    fHeight += pSectionHeader.getDimensions().Y;

                // Example with ten rows each 100 long, content 1000 and view 480: row 3 gives 300.
                // Row 8 stops at j = 5, where 1000 − 600 = 400 < 480, and gives 600.
                for (int j = 0; j < iRows; ++j)
                {
                    fHeight += m_pDelegate.heightForRowAtIndexPath(j, i);

                    // Accumulation stops early when the remaining content past this offset is
                    // shorter than m_vDimensions.Y, the visible length along the list.
                    if (m_vContentSize.X - fHeight < m_vDimensions.Y)
                    {
                        bExit = true;
                        break;
                    }
                }
                if (bExit)
                    break;
            }

            // The cell is fetched through the delegate, which can dequeue the pooled cell already
            // showing this row.
            itrUIObjectTableViewCell pCell = m_pDelegate.cellForRowAtIndexPath(row, section);
            if (pCell != null)
                pCell.setShouldHighlight(true);

            setContentOffset(fHeight, m_vContentOffset.Y);
        }

        #region Scrolling
        /// <summary>
        /// Repositions the content. It first lets checkVisibleCells refill the pool, then places
        /// each cell and header view so that its stored local center sits that far back from the
        /// corner at m_fMaxX/m_fMaxY shifted by the offset.
        /// </summary>
        protected override void scrollToOffset()
        {
            checkVisibleCells();
            Vector2 pTopLeftCorner = new Vector2(m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y);
            {
                itrBaseUIObject pObj = null;
                int iSize = m_listOfElementsRender.Count;

                Vector2 center;

                for (int i = 0; i < iSize; ++i)
                {
                    pObj = m_listOfElementsRender[i] as itrBaseUIObject;
                    if (pObj is itrUIObjectTableViewCell) // cell centers are set inside visible cells, as cells are reused
                    {
                        itrUIObjectTableViewCell pUIObject = (itrUIObjectTableViewCell)pObj;
                        center = pUIObject.getLocalScrollViewCenter();
                        pUIObject.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);
                    }
                    else if (pObj is itrHudView)
                    {
                        itrHudView pUIObject = (itrHudView)pObj;
                        center = pUIObject.getLocalScrollViewCenter();
                        pUIObject.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Hands out the first free cell under the identifier. It marks the cell in use, pushes it
        /// for rendering, adds it to the visible list and places it at the next bottom row. If a
        /// cell already in use shows the requested row, that cell is returned unchanged. Returns
        /// null when nothing matches, so the caller must then make a new cell.
        /// </summary>
        public itrUIObjectTableViewCell dequeueReusableCellWithIdentifier(uint iCellIdentifier, int iRow, int iSection)
        {
            List<itrUIObjectTableViewCell> pCellTypes = null;
            if (m_pCellDictionary.ContainsKey(iCellIdentifier))
            {
                pCellTypes = m_pCellDictionary[iCellIdentifier];
            }
            else
            {
                return null; // no cells in this identifier, we don't want to create any new cells here, since scrolling, 
                            // if we create any cells here and don't reuse them, we'll have trouble later on when new cells are coming in and need to find a cell 
                            // in this specific identifier to reuse
            }

            itrUIObjectTableViewCell pCell = null;
            for (int i = 0; i < pCellTypes.Count; ++i)
            {
                pCell = pCellTypes[i];
                if (!pCell.m_bInUse)
                {
                    pCell.m_bInUse = true;
                    PushViewRender(pCell);
                    m_pVisibleCells.Add(pCell);

                    // For the first cell of a fill, top and bottom both start at the requested
                    // row. Later cells advance the bottom row and move to row 0 of the next
                    // section once they pass a section's last row.
                    if (m_iCellTopRow == m_iCellTopRowReq - 1)
                    {
                        m_iCellTopRow = m_iCellTopRowReq;
                        m_iCellTopSection = m_iCellTopSectionReq;
                        m_iCellBottomRow = m_iCellTopRowReq;
                        m_iCellBottomSection = m_iCellTopSectionReq;
                    }
                    else
                    {
                        ++m_iCellBottomRow;
                        if (m_iCellBottomRow >= m_pDelegate.numberOfRowsInSection(m_iCellBottomSection))
                        {
                            ++m_iCellBottomSection;
                            m_iCellBottomRow = 0;
                        }
                    }

                    setupCellInitialPos(pCell);
                    return pCell;
                }
                else if (pCell.m_bInUse && pCell.Row == iRow && pCell.Section == iSection)
                {
                    return pCell;
                }
            }
            return null;
        }
        /// <summary>
        /// Registers a newly made cell in the pool for its identifier, creating the list on first
        /// use, and places it like a dequeued cell. Its first-cell check compares against -1, which
        /// matches the fill's mark only when the requested top row is 0; otherwise the bottom row
        /// advances from its current value.
        /// </summary>
        public void addCell(uint iCellIdentifier, itrUIObjectTableViewCell pCell)
        {
            List<itrUIObjectTableViewCell> pCellTypes = null;
            if (m_pCellDictionary.ContainsKey(iCellIdentifier))
            {
                pCellTypes = m_pCellDictionary[iCellIdentifier];
            }
            else
            {
                pCellTypes = new List<itrUIObjectTableViewCell>();
                m_pCellDictionary.Add(iCellIdentifier, pCellTypes);
            }

            pCellTypes.Add(pCell);
            pCell.m_bInUse = true;
            m_pVisibleCells.Add(pCell);

            PushViewRender(pCell);

            if (m_iCellTopRow == -1)
            {
                m_iCellTopRow = 0;
                m_iCellTopSection = 0;
                m_iCellBottomRow = 0;
                m_iCellBottomSection = 0;
            }
            else
            {
                ++m_iCellBottomRow;
                if (m_iCellBottomRow >= m_pDelegate.numberOfRowsInSection(m_iCellBottomSection))
                {
                    ++m_iCellBottomSection;
                    m_iCellBottomRow = 0;
                }
            }

            setupCellInitialPos(pCell);
        }
        /// <summary>
        /// Sizes the cell to the view's X dimension across and to the bottom row's height along the
        /// list, then places it. The local center is half a height, plus the height times the
        /// global row, plus the header lengths, so rows are taken to share this row's height.
        /// Example: a height of 100, global row 3 and no headers give 350. At offset 0 the cell
        /// then sits at m_fMaxX − 350, so row 0 lies at the m_fMaxX end.
        /// </summary>
        protected void setupCellInitialPos(itrUIObjectTableViewCell pCell)
        {
            float fCellHeight = m_pDelegate.heightForRowAtIndexPath(m_iCellBottomRow, m_iCellBottomSection);
            pCell.setFrame(m_vDimensions.X, fCellHeight);

            int iGlobalRow = m_iCellBottomRow;
            if (m_iCellBottomSection != 0)
            {
                iGlobalRow = m_iCellBottomRow;
                for (int i = 0; i < m_iCellBottomSection; ++i)
                {
                    iGlobalRow += m_pDelegate.numberOfRowsInSection(i);
                }
            }

            float fSectionHeader = 0f;
            // When any headers exist, one header is read per section from 0 through the cell's own
            // section, so each of those sections needs a header.
            if (m_pSectionHeaders.Count > 0)
            {
                itrBaseUIObject pHeader = null;
                for (int i = 0; i < m_iCellBottomSection + 1; ++i)
                {
                    pHeader = m_pSectionHeaders[i];
                    fSectionHeader += pHeader.getDimensions().Y;
                }
            }

            // The global index counts rows across all sections, and it is the value that
            // checkVisibleCells compares.
            pCell.m_iIndex = iGlobalRow;

            pCell.setLocalScrollViewCenter((fCellHeight / 2f) + (fCellHeight * iGlobalRow) + fSectionHeader, m_vDimensions.X / 2f);

            Vector2 pTopLeftCorner = new Vector2(m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y);
            Vector2 center = pCell.getLocalScrollViewCenter();
            pCell.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);

            pCell.Row = m_iCellBottomRow;
            pCell.Section = m_iCellBottomSection;
        }

        /// <summary>
        /// Places a header at the summed length of every earlier header and row, plus half its own
        /// Y dimension. Only itrHudView headers are moved, and an index past the header list is
        /// ignored.
        /// </summary>
        protected void setupSectionHeaderInitialPos(int iSection)
        {
            if (iSection >= m_pSectionHeaders.Count)
                return;

            itrBaseUIObject pHeader =  m_pSectionHeaders[iSection];
            if (pHeader is itrHudView)
            {
                itrHudView pUIObject = (itrHudView)pHeader;

                float fDistanceAccum = 0f;
                int iSectionRows = 0;
                for (int i = 0; i < iSection; ++i)
                {
                    fDistanceAccum += m_pSectionHeaders[i].getDimensions().Y;
                    iSectionRows = m_pDelegate.numberOfRowsInSection(i);
                    for (int j = 0; j < iSectionRows; ++j)
                        fDistanceAccum += m_pDelegate.heightForRowAtIndexPath(j, i);
                }

                pUIObject.setLocalScrollViewCenter(pUIObject.getDimensions().Y / 2f + fDistanceAccum, pUIObject.getDimensions().X / 2f);

                Vector2 pTopLeftCorner = new Vector2(m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y);
                Vector2 center = pUIObject.getLocalScrollViewCenter();
                pUIObject.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);
            }
        }

        /// <summary>
        /// Refills the pool from the given top row. It frees every cell, stores the top as the new
        /// request with the one-less mark, and asks the delegate for rows. It stops once the pool
        /// cap is met or the accumulated length reaches twice the last row's height plus the
        /// content length. The cap comes from reloadData, so reloadData must have run first.
        /// </summary>
        protected void updateVisibleCells(int iTopRow, int iTopSection)
        {
            //reset things
            List<itrUIObjectTableViewCell> pCellTypes = null;
            itrUIObjectTableViewCell pCell = null;

            Dictionary<uint, List<itrUIObjectTableViewCell>>.KeyCollection pKeys = m_pCellDictionary.Keys;
            for (int i = 0; i < pKeys.Count; ++i)
            {
                pCellTypes = m_pCellDictionary[pKeys.ElementAt(i)];
                for (int j = 0; j < pCellTypes.Count; ++j)
                {
                    pCell = pCellTypes[j];
                    pCell.m_bInUse = false;
                    RemoveSubview(pCell);
                    m_pVisibleCells.Remove(pCell);
                }
            }

            float fTotalHeight = 0f;

            int iSections = m_pDelegate.numberOfSectionsInTableView();
            int iRowCount = 0;
            float fHeight = 0f;

            //reset things
            pCell = null; 
            m_iCellPoolCount = 0;
            m_iCellTopRowReq = iTopRow;
            m_iCellTopSectionReq = iTopSection;
            m_iCellTopSection = iTopSection;
            m_iCellTopRow = iTopRow - 1;

            m_iCellBottomRow = 0;
            m_iCellBottomSection = 0;

            for (int i = m_iCellTopSectionReq; i < iSections; ++i)
            {
                iRowCount = m_pDelegate.numberOfRowsInSection(i);
                for (int j = m_iCellTopRowReq; j < iRowCount; ++j)
                {
                    fHeight = m_pDelegate.heightForRowAtIndexPath(j, i);
                    fTotalHeight += fHeight;
                    pCell = m_pDelegate.cellForRowAtIndexPath(j, i);

                    // Once dequeue has moved m_iCellTopRow onto the requested top, this records
                    // the global index of that first cell.
                    if (i == m_iCellTopSection && j == m_iCellTopRow)
                        m_iCellTopRowIndex = pCell.m_iIndex;

                    ++m_iCellPoolCount;
                    if (m_iCellPoolCount >= m_iMaxCellPoolCount)
                        return;

                    if (fTotalHeight >= ((fHeight * 2) + m_vContentSize.X))
                        return;
                }
            }
        }

        /// <summary>
        /// Decides from two probe points whether the pooled cells still cover the view and refills
        /// them if not. The cell containing the point 5 inside the m_fMaxX edge gives
        /// iBottomMostVisible. The first cell containing the point 5 inside the m_fMinX edge gives
        /// iTopMostVisible. With fewer than three visible cells it does nothing, since it reads the
        /// first two and the last two.
        /// </summary>
        protected void checkVisibleCells()
        {
            if (m_pVisibleCells.Count < 3)
                return;

            itrUIObjectTableViewCell pCell = null;
            int iTopMostVisible = -1;
            int iBottomMostVisible = -1;
            for (int i = 0; i < m_pVisibleCells.Count; ++i)
            {
                pCell = m_pVisibleCells[i];
                if (pCell.PointInside(m_fMaxX - 5f, m_fMinY + 5f))
                {
                    int iCellRow = pCell.Row;
                    int iCellSection = pCell.Section;
                    iBottomMostVisible = pCell.m_iIndex;
                }
                else if (pCell.PointInside(m_fMinX + 5f, m_fMinY + 5f))
                {
                    int iCellRow = pCell.Row;
                    int iCellSection = pCell.Section;
                    iTopMostVisible = pCell.m_iIndex;
                    break;
                }
            }

            // Here the far probe has reached a row past the second-to-last pooled cell, so the
            // refill restarts two rows before iBottomMostVisible, but not below 0. Example: with
            // pooled indexes 5 to 12, 12 at the far edge and 9 at the near edge, 12 exceeds 11, so
            // rows are refilled from global index 7.
            if (iTopMostVisible > m_pVisibleCells[m_pVisibleCells.Count - 2].m_iIndex)
            {
                int iCellIndexReq = iBottomMostVisible - 2;
                iCellIndexReq = Math.Max(0, iCellIndexReq);
                int iSections = m_pDelegate.numberOfSectionsInTableView();

                int iRows = 0;
                int iAccum = 0;

                // The requested global index is turned back into a row and section by counting
                // rows across the sections.
                for (int i = 0; i < iSections; ++i)
                {
                    iRows = m_pDelegate.numberOfRowsInSection(i);
                    for (int j = 0; j < iRows; ++j)
                    {
                        if (iAccum == iCellIndexReq)
                        {
                            updateVisibleCells(j, i);
                            break;
                        }
                        ++iAccum;
                    }
                }
            }
            else
            {
                // Otherwise, when the pool does not start at row 0 and the near probe shows a row
                // before the second pooled cell, the list has moved back toward the start. It is
                // then refilled the same way, from two rows before that row.
                if (m_pVisibleCells[0].m_iIndex != 0)
                {
                    if (iBottomMostVisible != -1 && iBottomMostVisible < m_pVisibleCells[1].m_iIndex)
                    {
                        int iCellIndexReq = iBottomMostVisible - 2;
                        iCellIndexReq = Math.Max(0, iCellIndexReq);
                        int iSections = m_pDelegate.numberOfSectionsInTableView();

                        int iRows = 0;
                        int iAccum = 0;

                        for (int i = 0; i < iSections; ++i)
                        {
                            iRows = m_pDelegate.numberOfRowsInSection(i);
                            for (int j = 0; j < iRows; ++j)
                            {
                                if (iAccum == iCellIndexReq)
                                {
                                    updateVisibleCells(j, i);
                                    break;
                                }
                                ++iAccum;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While a drag is active or velocity remains, blends the current touch velocity into the
        /// average and moves the offset by it. Along X the offset is clamped to between 0 and the
        /// content length minus the visible length; Y is clamped the same way against the X
        /// dimension. Example with a decay of 1: an average of 0 and a current velocity of 10 give
        /// 5, then 7.5 on the next frame if the current velocity stays 10.
        /// </summary>
        public override void Update(float fTimeElapsed)
        {
            if (m_bScrollingView || m_vAvgVelocity.X != 0f || m_vAvgVelocity.Y != 0f)
            {
                m_vAvgVelocity = (m_vAvgVelocity + (m_vCurrVelocity * fVelocityDecay)) * (1f / (1f + fVelocityDecay));
                m_vContentOffset += m_vAvgVelocity;

                if ((m_vContentOffset.X + m_vDimensions.Y) >= m_vContentSize.X && m_vContentSize.X >= m_vDimensions.Y)
                    m_vContentOffset.X = m_vContentSize.X - m_vDimensions.Y;
                else if (m_vContentOffset.X < 0)
                    m_vContentOffset.X = 0;
                if ((m_vContentOffset.Y + m_vDimensions.X) >= m_vContentSize.Y && m_vContentSize.Y > m_vDimensions.X)
                    m_vContentOffset.Y = m_vContentSize.Y - m_vDimensions.X;
                else if (m_vContentOffset.Y < 0)
                    m_vContentOffset.Y = 0;

                // Cells are refilled before the positions are recomputed, so newly placed cells
                // get this frame's offset too.
                checkVisibleCells();
                Vector2 pTopLeftCorner = new Vector2(m_fMaxX + m_vContentOffset.X, m_fMaxY + m_vContentOffset.Y);
                {
                    itrBaseUIObject pObj = null;
                    int iSize = m_listOfElementsRender.Count;

                    Vector2 center;

                    for (int i = 0; i < iSize; ++i)
                    {
                        pObj = m_listOfElementsRender[i] as itrBaseUIObject;
                        if (pObj is itrUIObjectTableViewCell) // cell centers are set inside visible cells, as cells are reused
                        {
                            itrUIObjectTableViewCell pUIObject = (itrUIObjectTableViewCell)pObj;
                            center = pUIObject.getLocalScrollViewCenter();
                            pUIObject.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);
                        }
                        else if (pObj is itrHudView)
                        {
                            itrHudView pUIObject = (itrHudView)pObj;
                            center = pUIObject.getLocalScrollViewCenter();
                            pUIObject.setPosition(pTopLeftCorner.X - center.X, pTopLeftCorner.Y - center.Y);
                        }

                        m_listOfElementsRender[i].Update(fTimeElapsed);
                    }
                }
            }
            else
            {
                int iSize = m_listOfElementsRender.Count;
                for (int i = 0; i < iSize; ++i)
                {
                    m_listOfElementsRender[i].Update(fTimeElapsed);
                }
            }
        }

        /// <summary>
        /// Draws the children with the view's own rasterizer state and scissor rectangle, then
        /// restores the previous rasterizer state and the app's default scissor rectangle.
        /// </summary>
        public override void Render()
        {
            if (m_bHidden) return;
            if (m_listOfElementsRender.Count == 0) return;

            RasterizerState backup = MainApp.graphics.GraphicsDevice.RasterizerState;
            MainApp.graphics.GraphicsDevice.RasterizerState = m_pRasterizeState;
            MainApp.graphics.GraphicsDevice.ScissorRectangle = m_scissorRectangle;

            int iSize = m_listOfElementsRender.Count;
            for (int i = 0; i < iSize; ++i)
            {
                // The count is checked again on each pass, which guards against the list shrinking
                // while children render.
                if (i >= m_listOfElementsRender.Count)
                    break;
                m_listOfElementsRender[i].Render();
            }

            MainApp.graphics.GraphicsDevice.RasterizerState = backup;
            MainApp.graphics.GraphicsDevice.ScissorRectangle = MainApp.getInstance.getDefaultScissorRectangle();
        }

        /// <summary>
        /// Converts each touch into view space. For the first touch inside the view, it offers the
        /// touches to the visible cells until one sets bValid. If scrolling is enabled, it then
        /// starts a drag with that touch id even when a cell claimed it, claims the input, and
        /// zeroes both velocities so a new drag does not carry the old fling.
        /// </summary>
        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            if (!m_bEnabled) return;
            int iCount = touches.Count;
            for (int i = 0; i < iCount; ++i)
            {
                TouchLocation loc = touches[i];
                Vector2 pos = loc.Position;
                // With this rotation, a finger moving along the screen's Y axis moves along the
                // view's X axis, which is the list axis.
                m_vTouchDown = new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X);
                m_vTouchMove = new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X);
                m_vTouchMoveLast = new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X);


                if (PointInside(m_vTouchDown.X, m_vTouchDown.Y))
                {
                    for (int j = 0; j < m_pVisibleCells.Count; ++j)
                    {
                        m_pVisibleCells[j].HandleInputBegan(touches, ref bValid);
                        if (bValid)
                            break;
                    }

                    if (!m_bScrollingEnabled) return;
                    m_bScrollingView = true;
                    m_iActiveTouchId = loc.Id;
                    bValid = true;

                    m_vAvgVelocity = Vector2.Zero;
                    m_vCurrVelocity = Vector2.Zero;
                    return;
                }
            }
        }

        /// <summary>
        /// Passes every move to each visible cell. For the active touch, the distance moved since
        /// the last move becomes the current velocity, with any axis that is not allowed set to
        /// zero; setup allows only X.
        /// </summary>
        public override void HandleInputMove(TouchCollection touches)
        {
            if (!m_bEnabled) return;
            for (int i = 0; i < m_pVisibleCells.Count; ++i)
            {
                m_pVisibleCells[i].HandleInputMove(touches);
            }

            if (!m_bScrollingEnabled) return;
            int iCount = touches.Count;
            for (int i = 0; i < iCount; ++i)
            {
                TouchLocation loc = touches[i];
                if (m_iActiveTouchId == loc.Id && loc.State == TouchLocationState.Moved)
                {
                    Vector2 pos = loc.Position;
                    m_vTouchMoveLast = new Vector2(m_vTouchMove.X, m_vTouchMove.Y);
                    m_vTouchMove = new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X);
                    
                    m_vCurrVelocity = m_vTouchMove - m_vTouchMoveLast;
                    if (!m_bAllowScrollHorizontal)
                        m_vCurrVelocity.X = 0;
                    if (!m_bAllowScrollVertical)
                        m_vCurrVelocity.Y = 0;
                    return;
                }
            }
        }

        /// <summary>
        /// A tap selects a row only when the list has no leftover velocity: the first visible cell
        /// that reports a touch-up is passed to didSelectRowAtIndexPath. The release of the active
        /// touch then goes to TouchUp, using the last move position if the finger has left the
        /// view.
        /// </summary>
        public override void HandleInputEnd(TouchCollection touches)
        {
            if (!m_bEnabled) return;

            if (m_vAvgVelocity.X == 0f && m_vAvgVelocity.Y == 0f)
            {
                for (int i = 0; i < m_pVisibleCells.Count; ++i)
                {
                    if (m_pVisibleCells[i].TouchUp(touches))
                    {
                        if (m_pDelegate == null)
                            break;
                        m_pDelegate.didSelectRowAtIndexPath(m_pVisibleCells[i].Row, m_pVisibleCells[i].Section);
                        break;
                    }
                }
            }

            if (!m_bScrollingEnabled) return;
            int iCount = touches.Count;
            for (int i = 0; i < iCount; ++i)
            {
                TouchLocation loc = touches[i];
                if (loc.Id == m_iActiveTouchId && loc.State == TouchLocationState.Released)
                {
                    Vector2 pos = loc.Position;
                    m_vTouchUp = new Vector2(MainApp.getInstance.getActualScreenWidth() - pos.Y, pos.X);
                    if (!PointInside(m_vTouchUp.X, m_vTouchUp.Y))
                    {
                        m_vTouchUp = m_vTouchMove;
                    }

                    TouchUp(loc);

                    break;
                }
            }
        }

        /// <summary>
        /// Returns the parent's answer, so this view handles input exactly when its parent does.
        /// </summary>
        public override bool ShouldHandleInput()
        {
            return m_pParent.ShouldHandleInput();
        }

        #endregion
    }
}
