/*
 * Declares the locking contract, with an asynchronous start and a synchronous stop, plus the
 * manager's status codes and the three outcomes that callers see.
 */
using System.Threading.Tasks;

namespace DriveLocking
{
    public interface IDriveLocking
    {
        Task<LockingResult> StartLocking();
        LockingResult StopLocking();
    }

    public enum LockingStatus
    {
        /// <summary>
        /// StartLocking treats 0 and 1 as success and any other value as an error.
        /// </summary>
        PLDRL_STATUS_OK = 0,
        PLDRL_STATUS_ALREADY_STARTED = 1,
        PLDRL_STATUS_ALREADY_STOPPED = 2,
        PLDRL_STATUS_BADCALLBACK = -1,
        PLDRL_STATUS_SERVERNOTCREATED = -2,
        PLDRL_STATUS_LOOPSOURCENOTCREATED = -3,
        PLDRL_STATUS_INITDATANOTFOUND = -4,
        PLDRL_STATUS_INITDATA_BADSIZE = -5,
        PLDRL_SHAREDMEM_CREATE_FAILED = -6
    }

    public enum LockingResult
    {
        SUCCESS,
        ERROR,
        NONE
    }
}
