/*
 * Declares a settable Guid Id shared by implementing entities.
 */
using System;

namespace Lorvilio.NightWatch.Models
{
    public interface IEntity
    {
        #region Properties
        /// <summary>
        /// Id
        /// </summary>
        Guid Id { get; set; }
        #endregion
    }
}
