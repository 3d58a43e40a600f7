namespace obveza.Mq
{
    /// <summary>
    /// Создает соединение с менеджером очередей, когда прежнего нет или оно разорвано.
    /// </summary>
    public abstract class AMqConnector
    {
        protected abstract IMqConnection createConnection(MqConnectionParameters connection_parameters);

        /// <summary>
        /// A live connection is kept; a missing or broken one is disposed and replaced by a new
        /// one. A failing connect leaves the reference null.
        /// </summary>
        public void makeConnection(MqConnectionParameters connection_parameters, ref IMqConnection connection)
        {
            if (connection != null && connection.Connected)
            {
                return;
            }

            IMqConnection old_connection = connection;
            connection = null;
            old_connection?.Dispose();

            connection = createConnection(connection_parameters);
        }
    }
}
