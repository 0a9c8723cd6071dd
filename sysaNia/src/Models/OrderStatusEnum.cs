/*
 * Names the order states, valued zero upward in declaration order.
 */
namespace sysaNia.Models
{
    public enum OrderStatusEnum
    {
        Created,
        Processed,
        Sended,
        Received,
        Canceled,
        NotPayed,
        ReturnedSelf,
        ReturnedClient,
        WaitPayment,
        Payed
    }
}
