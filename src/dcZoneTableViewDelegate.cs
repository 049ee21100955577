namespace Implode
{
    /// <summary>
    /// Receiver of taps on dcZoneTableView's rows (its ZoneDelegate).
    /// </summary>
    public interface dcZoneTableViewDelegate
    {
        void zonePressed(int row, int section);
    }
}
