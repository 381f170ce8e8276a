/*
 * Lists the command kinds that a BaseDataAccess chain records for Execute.
 */
namespace Xmlawy
{
    public enum EnumCommandType
    {
        Insert,
        Select,
        Update,
        Delete
    }
}
