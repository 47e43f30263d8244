/*
 * Integer event ids for logging, grouped by thousands: 1000s reads, 2000s adds and copies, 3000s
 * updates, 4000s removals, 5000s files, 6000s email, 7000 not allowed, and 9998 and 9999 for
 * exceptions and connection errors. Within a group the base ids name the action and higher ids,
 * mostly in steps of ten, name its errors. InvalidItem and Success use the HTTP status numbers 400
 * and 200 outside this scheme, and GenericOk is 1.
 */
namespace Common
{
    public static class LoggingEvents
    {
        public const int GenericOk = 1;

        public const int GetItem = 1000;
        public const int GetItems = 1001;
        public const int GetItemErrorNotExists = 1010;

        public const int GetItemErrorItemUsedAlready = 1020;
        public const int GetItemErrorExpired = 1030;

        public const int AddItem = 2000;
        public const int AddItems = 2001;
        public const int AddItemErrorNoFreeSlots = 2010;
        public const int AddItemErrorTransaction = 2020;
        public const int AddItemsError = 2030;
        public const int AddItemErrorDuplicateExists = 2040;
        public const int AddItemError = 2050;
        public const int AddItemDuplicateExistingUsed = 2060;
        /// <summary>
        /// AddItemCapacityExceeded takes 2065, between the usual steps of ten.
        /// </summary>
        public const int AddItemCapacityExceeded = 2065;

        public const int CopyItemsError = 2070;
        public const int CopyItemsErrorNoItemsToCopy = 2071;

        public const int UpdateItem = 3000;
        public const int UpdateItems = 3001;

        /// <summary>
        /// Confirm-required ids 3002 and 3003 sit just after UpdateItem and UpdateItems, before the
        /// 3010 error range.
        /// </summary>
        public const int UpdateItemsConfirmRequired = 3002;
        public const int UpdateItemConfirmRequired = 3003;

        public const int UpdateItemError = 3010;
        public const int UpdateItemsError = 3011;

        public const int RemoveItem = 4000;
        public const int RemoveItems = 4001;

        public const int RemoveItemError = 4030;
        public const int RemoveItemsError = 4031;
        public const int RemoveItemDependentsError = 4040;

        public const int FileFind = 5000;
        public const int FileCreateError = 5010;
        public const int FileCreateUnexpectedError = 5020;

        public const int EmailSend = 6000;
        public const int EmailNotSentError = 6001;

        public const int EmailNotBlank = 6001;

        public const int NotAllowed = 7000;

        public const int ExceptionError = 9998;
        public const int GenericDbConnectionError = 9999;
        public const int InvalidItem = 400;
        public const int Success = 200;
    }
}
