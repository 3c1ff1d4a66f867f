namespace CaldaTia
{
    /// <summary>
    /// Result of a device or configuration operation. ALL_OK and ERROR_OK both mean success.
    /// </summary>
    public enum ResultCode
    {
        ALL_OK = 0,
        ERROR_OK = ALL_OK,
        ERROR_RANGE,
        ERROR_INVALID_OPTION,
        ERROR_INVALID_POINTNUMBER,
        ERROR_NOT_ENOUGH_ADDRESSES
    }
}
