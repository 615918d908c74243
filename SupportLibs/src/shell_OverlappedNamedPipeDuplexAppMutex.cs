/*
 * One-instance guard over a named pipe (byte mode). The running instance starts the server: each
 * client that connects and sends a byte gets one byte back and then raises the server handler (on
 * the listener thread). A new instance starts the client: it tries to connect for a short time, sends a
 * byte, and raises the client handler when the server answers; startClient waits for that attempt
 * (a slow first start of the pipe code must not outlast the caller's wait for the handler). Both
 * work on background threads, so neither keeps the process alive.
 */
using System;
using System.IO.Pipes;
using System.Threading;

namespace overlapped_namepipe.duplex
{
    public class overlappedNamedPipeDuplexAppMutex : IDisposable
    {
        const int ConnectTimeoutMs = 100;
        const byte RequestByte = 0x01;
        const byte AnswerByte = 0x06;

        readonly string _pipe_name;
        readonly EventHandler _server_handler;
        readonly EventHandler _client_handler;

        Thread _server_thread;
        NamedPipeServerStream _server;
        NamedPipeClientStream _client;
        volatile bool _closing;

        public overlappedNamedPipeDuplexAppMutex(string pipeName, EventHandler serverHandler, EventHandler clientHandler)
        {
            _pipe_name = pipeName;
            _server_handler = serverHandler;
            _client_handler = clientHandler;
        }

        public void startServer()
        {
            if (_server_thread != null)
            {
                return;
            }

            _server_thread = new Thread(server_loop) { IsBackground = true, Name = "app mutex server" };
            _server_thread.Start();
        }

        public void startClient()
        {
            Thread t = new Thread(client_run) { IsBackground = true, Name = "app mutex client" };
            t.Start();
            t.Join(ConnectTimeoutMs * 20);
        }

        public void stopClient()
        {
            NamedPipeClientStream client = _client;
            _client = null;
            if (client != null)
            {
                client.Dispose();
            }
        }

        public void Dispose()
        {
            _closing = true;
            stopClient();
            NamedPipeServerStream server = _server;
            _server = null;
            if (server != null)
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// Listens again after every client; ends when the mutex is disposed.
        /// </summary>
        void server_loop()
        {
            while (!_closing)
            {
                try
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(_pipe_name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        _server = server;
                        server.WaitForConnection();
                        if (server.ReadByte() == RequestByte)
                        {
                            server.WriteByte(AnswerByte);
                            server.Flush();
                            _server_handler?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
                catch (Exception)
                {
                    if (_closing)
                    {
                        return;
                    }
                    Thread.Sleep(ConnectTimeoutMs);
                }
            }
        }

        /// <summary>
        /// No server within the timeout (no other instance) ends the attempt quietly.
        /// </summary>
        void client_run()
        {
            try
            {
                NamedPipeClientStream client = new NamedPipeClientStream(".", _pipe_name, PipeDirection.InOut, PipeOptions.Asynchronous);
                _client = client;
                client.Connect(ConnectTimeoutMs);
                client.WriteByte(RequestByte);
                client.Flush();
                if (client.ReadByte() == AnswerByte)
                {
                    _client_handler?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
