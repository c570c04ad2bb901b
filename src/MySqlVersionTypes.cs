/*
 * MySQL server versions; MySqlManager passes MySQL56, MySQL57 or MySQL80 when uninstalling.
 */
namespace ABPMDataConverter
{
    internal enum MySqlVersionTypes
    {
        None,
        MySQL55,
        MySQL56,
        MySQL57,
        MySQL80
    }
}
