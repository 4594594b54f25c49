namespace IxdaLio.DrariRix
{
    using System;

    /// <summary>
    /// Event arguments for connectivity event.
    /// </summary>
    public class ConnectivityEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Affected plug point.
        /// </summary>
        public readonly PlugPoint AffectedPlugPoint;

        /// <summary>
        /// Changed connection point.
        /// </summary>
        public readonly ConnectionPoint ChangedConnectionPoint;

        /// <summary>
        /// Changed plug point.
        /// </summary>
        public readonly PlugPoint ChangedPlugPoint;

        /// <summary>
        /// Connected element.
        /// </summary>
        public readonly Element ConnectedElement;
        #endregion

        /// <summary>
        /// Kept private so every public instance carries all four references.
        /// </summary>
        private ConnectivityEventArgs()
        {
            this.ConnectedElement = null;
            this.ChangedConnectionPoint = null;
            this.ChangedPlugPoint = null;
            this.AffectedPlugPoint = null;
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectedElement">Connected element.</param>
        /// <param name="changedConnectionPoint">Changed connection point.</param>
        /// <param name="changedPlugPoint">Changed plug point.</param>
        /// <param name="affectedPlugPoint">Affected plug point.</param>
        public ConnectivityEventArgs(Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
            // All four are required, so ConnectionFlow and DirectConnection can dereference them
            // without null checks.
            if (connectedElement == null)
                throw new ArgumentNullException("connectedElement");
            else if (changedConnectionPoint == null)
                throw new ArgumentNullException("changedConnectionPoint");
            else if (changedPlugPoint == null)
                throw new ArgumentNullException("changedPlugPoint");
            else if (affectedPlugPoint == null)
                throw new ArgumentNullException("affectedPlugPoint");

            this.ConnectedElement = connectedElement;
            this.ChangedConnectionPoint = changedConnectionPoint;
            this.ChangedPlugPoint = changedPlugPoint;
            this.AffectedPlugPoint = affectedPlugPoint;
        }

        #region Properties

        /// <summary>
        /// Returns the current connection flow for the affected plug point.
        /// </summary>
        public ConnectionFlow ConnectionFlow
        {
            get
            {
                // The start plug of a connector is the outgoing side; any other plug is incoming.
                if (this.AffectedPlugPoint.Type == PlugPointType.Start)
                    return ConnectionFlow.Outgoing;
                else
                    return ConnectionFlow.Incoming;
            }
        }

        /// <summary>
        /// Returns if direct connection was established (i.e. both connection point and plug point are from the same element).
        /// </summary>
        public bool DirectConnection
        {
            get
            {
                // True when both plug points belong to the same element.
                return this.ChangedPlugPoint.Owner == this.AffectedPlugPoint.Owner;
            }
        }

        #endregion
    }
}
