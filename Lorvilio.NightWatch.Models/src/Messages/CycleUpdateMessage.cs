/*
 * Message wrapping a list of external work order payloads for a cycle update.
 */
#nullable enable

using System.Collections.Generic;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.NightWatch.Models.Messages;

public class CycleUpdateMessage
{
    public List<MesExternalWorkOrderPayload> WorkOrders { get; set; }
}
