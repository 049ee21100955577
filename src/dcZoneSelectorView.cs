/*
 * Shows a zone list in a table view and hands the chosen zone to the project-select screen.
 * LoadData builds the table once, starting on the official list, and sets this view as its
 * delegate. initImages reloads the table each time images are set up. A pick arrives through
 * zonePressed, which closes this screen before forwarding the zone; cancel closes the screen and
 * scrolls the table back to the selected zone.
 */
namespace Implode
{
    public class dcZoneSelectorView : Implode.itrBaseView, Implode.dcZoneTableViewDelegate
    {
        private bool m_bLoaded;

        private Implode.dcZoneTableView m_pZoneTableView;

        public bool IsLoaded
        {
            get
            {
                return m_bLoaded;
            }
        }

        /// <summary>
        /// The sender must be a button whose parent is this view. The scroll runs after close, on
        /// the table view this screen still holds.
        /// </summary>
        public static void cancelPressed(System.Object sender)
        {
            Implode.itrUIObjectButton btName = (Implode.itrUIObjectButton)sender;
            Implode.dcZoneSelectorView screen = (Implode.dcZoneSelectorView)btName.getParent();

            Implode.syveTiaManager.getInstance().soundMenuBack();
            screen.close();
            screen.m_pZoneTableView.scrollToSelectedZone();
        }

        public static Implode.dcZoneSelectorView createInstance()
        {
            Implode.dcZoneSelectorView result = new Implode.dcZoneSelectorView();
            if (result == null)
                return null;
            result.setFunction(new Implode.FUNC_PTR(Implode.dcZoneSelectorView.cancelPressed), ELVEVIO.elvevioHash.hashValue("cancelPressed"));
            return result;
        }

        public override void Render()
        {
            base.Render();
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            m_pZoneTableView = null;
            m_bLoaded = false;
        }

        /// <summary>
        /// Guarded by m_bLoaded so the table is built once per load cycle; ClearObjects resets the
        /// flag.
        /// </summary>
        public override void LoadData(Implode.FileIO pFile)
        {
            if (m_bLoaded)
                return;
            base.LoadData(pFile);
            Implode.itrUIObjectButton btCancel = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel"));
            btCancel.setTitle(Implode.EngineManager.Instance.GetString(Implode.TextConstants.TEXT_BUTTON_CANCEL));
            Implode.itrUIObjectImage imgBorder = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBorder"));
            m_pZoneTableView = Implode.dcZoneTableView.createInstance(this, new Microsoft.Xna.Framework.Vector2(imgBorder.getDimensions().X - 20, imgBorder.getDimensions().Y - 20), imgBorder.getPosition());
            m_pZoneTableView.setTableViewType(Implode.eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL);
            // Registering this view as the delegate routes row selections to zonePressed.
            m_pZoneTableView.m_pZoneDelegate = this;
            PushViewRender(m_pZoneTableView);
            PushViewInput(m_pZoneTableView);
            m_bLoaded = true;
        }

        public override void initImages()
        {
            base.initImages();
            updateScreen();
        }

        public override void releaseImages()
        {
            base.releaseImages();
        }

        public override void close()
        {
            Implode.PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        public override void onDeviceButtonBack()
        {
            Implode.dcZoneSelectorView.cancelPressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel")));
        }

        /// <summary>
        /// Closes this screen first, then passes the tag and type unchanged to the project-select
        /// screen's own zonePressed.
        /// </summary>
        public void zonePressed(int tag, int type)
        {
            Implode.syveTiaManager.getInstance().soundMenuForward();
            close();
            Implode.syveTiaManager.getInstance().ProjectSelect.zonePressed(tag, type);
        }

        private void updateScreen()
        {
            m_pZoneTableView.reloadData(true);
        }

        /// <summary>
        /// Both list switches need LoadData to have run, since the table view is created there.
        /// </summary>
        public void switchToOfficialList()
        {
            m_pZoneTableView.setTableViewType(Implode.eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL);
        }

        public void switchToCustomList()
        {
            m_pZoneTableView.setTableViewType(Implode.eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM);
        }
    }
}
