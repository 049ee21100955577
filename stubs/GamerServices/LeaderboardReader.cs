// Stand-in for XNA's Gamer Services (Xbox LIVE): reads a leaderboard a page at a time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Pages through the entries kept by LeaderboardWriter, highest rating first. The board shows
    /// the written columns "Score" and "TimeStamp" as they were written. The state is in memory,
    /// so each Begin call completes at once and runs its callback before it returns.
    /// </summary>
    public class LeaderboardReader
    {
        private LeaderboardKey m_eKey;
        private int m_iPageSize;
        private int m_iPageStart;
        private int m_iTotalEntries;
        private ReadOnlyCollection<LeaderboardEntry> m_pEntries;

        private LeaderboardReader(LeaderboardKey eKey, int iPageSize)
        {
            m_eKey = eKey;
            m_iPageSize = iPageSize;
        }

        public ReadOnlyCollection<LeaderboardEntry> Entries
        {
            get { return m_pEntries; }
        }

        public int PageStart
        {
            get { return m_iPageStart; }
        }

        public bool CanPageUp
        {
            get { return m_iPageStart > 0; }
        }

        public bool CanPageDown
        {
            get { return m_iPageStart + m_iPageSize < m_iTotalEntries; }
        }

        /// <summary>
        /// Reads the page that holds the pivot gamer's entry (pages start at multiples of
        /// pageSize), or the first page when the gamer has none.
        /// </summary>
        public static IAsyncResult BeginRead(LeaderboardIdentity leaderboardId, Gamer pivotGamer, int pageSize, AsyncCallback callback, object asyncState)
        {
            LeaderboardReader pReader = new LeaderboardReader(leaderboardId.m_eKey, pageSize);
            List<LeaderboardEntry> pRanked = pReader.getRankedEntries();
            for (int i = 0; i < pRanked.Count; ++i)
            {
                if (pRanked[i].Gamer == pivotGamer)
                {
                    pReader.m_iPageStart = (i / pageSize) * pageSize;
                    break;
                }
            }
            pReader.readPage();

            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(asyncState);
            pResult.complete(pReader, true, callback);
            return pResult;
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            return (LeaderboardReader)((GamerServicesAsyncResult)result).end();
        }

        public IAsyncResult BeginPageDown(AsyncCallback callback, object asyncState)
        {
            m_iPageStart += m_iPageSize;
            readPage();

            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(asyncState);
            pResult.complete(null, true, callback);
            return pResult;
        }

        public void EndPageDown(IAsyncResult result)
        {
            ((GamerServicesAsyncResult)result).end();
        }

        public IAsyncResult BeginPageUp(AsyncCallback callback, object asyncState)
        {
            m_iPageStart = Math.Max(0, m_iPageStart - m_iPageSize);
            readPage();

            GamerServicesAsyncResult pResult = new GamerServicesAsyncResult(asyncState);
            pResult.complete(null, true, callback);
            return pResult;
        }

        public void EndPageUp(IAsyncResult result)
        {
            ((GamerServicesAsyncResult)result).end();
        }

        /// <summary>
        /// The kept entries of this board, highest rating first; equal ratings keep the order in
        /// which they were first written.
        /// </summary>
        private List<LeaderboardEntry> getRankedEntries()
        {
            return LeaderboardWriter.getWrittenEntries(m_eKey).OrderByDescending(pEntry => pEntry.Rating).ToList();
        }

        /// <summary>
        /// Reads the kept entries afresh and copies the current page into board entries.
        /// </summary>
        private void readPage()
        {
            List<LeaderboardEntry> pRanked = getRankedEntries();
            m_iTotalEntries = pRanked.Count;

            List<LeaderboardEntry> pPage = new List<LeaderboardEntry>();
            for (int i = m_iPageStart; i < pRanked.Count && i < m_iPageStart + m_iPageSize; ++i)
            {
                LeaderboardEntry pWritten = pRanked[i];
                PropertyDictionary pColumns = new PropertyDictionary();
                pColumns.addColumn("Score", pWritten.Columns["Score"]);
                pColumns.addColumn("TimeStamp", pWritten.Columns["TimeStamp"]);

                LeaderboardEntry pEntry = new LeaderboardEntry(pWritten.Gamer, pColumns);
                pEntry.Rating = pWritten.Rating;
                pPage.Add(pEntry);
            }
            m_pEntries = new ReadOnlyCollection<LeaderboardEntry>(pPage);
        }
    }
}
