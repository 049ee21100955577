/*
 * Holds an ID, level id and zone index, which starts at -1.
 */
namespace Implode
{
public class ImageDownloadInfo
{
public uint m_uID;
public int m_iLevelId;
public int m_iZoneIndex = -1;

public ImageDownloadInfo()
{
	m_uID = 0;
	m_iZoneIndex = -1;
	m_iLevelId = 0;
}
}
}
