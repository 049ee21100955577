/*
 * Supplies a table view's section and row counts, cells, row heights and section headers, and
 * receives row selections; rows are addressed by row index, then section index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    public interface itrUIObjectTableViewDelegate
    {
        // Initialization
        void didSelectRowAtIndexPath(int iRow, int iSection);

        // Datasource
        int numberOfRowsInSection(int iSection);
        int numberOfSectionsInTableView();
        itrUIObjectTableViewCell cellForRowAtIndexPath(int iRow, int iSection);
        float heightForRowAtIndexPath(int iRow, int iSection);

        itrBaseUIObject viewForHeaderInSection(int iSection);
    }
}
