/*
 * Runs a Windows named-pipe server that exchanges text with any number of clients. Start spawns a
 * listen thread that creates a pipe instance and waits in ConnectNamedPipe until a client
 * connects. It then records the client in the shared list and starts a read thread for it. Each
 * read thread raises MessageReceived for every chunk it reads until the client closes or Stop is
 * called, and SendMessage writes to every client whose stream exists. The clients list is used by
 * all these threads and is only touched under lock(clients); PipeName must be set before Start.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace De.BradeFen.CommonLib.Objects
{ 
    public class PipeServer
    {
        public const uint DUPLEX = 0x00000003;
        public const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        public const int BUFFER_SIZE = 4096;
        /// <summary>
        /// ConnectNamedPipe reports this Win32 error when a client connected between
        /// CreateNamedPipe and the call; the listen loop treats it as success.
        /// </summary>
        private const int ERROR_PIPE_CONNECTED = 535;
        private const uint GENERIC_READ_WRITE = 0xC0000000;
        private const uint OPEN_EXISTING = 3;

        private String pipeName;
        private Thread listenThread;
        private Boolean running = false;
        private Boolean shouldStop = false;
        private List<Client> clients;
        /// <summary>
        /// Holds the pipe instance the listen loop created last. Each iteration overwrites it,
        /// while each Client keeps its own reference.
        /// </summary>
        private SafeFileHandle clientHandle;

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateNamedPipe(
            String pipeName,
            uint dwOpenMode,
            uint dwPipeMode,
            uint nMaxInstances,
            uint nOutBufferSize,
            uint nInBufferSize,
            uint nDefaultTimeOut,
            IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(
            SafeFileHandle hNamedPipe,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern SafeFileHandle CreateFile(
            String lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int DisconnectNamedPipe(
            SafeFileHandle hNamedPipe);

        public String PipeName
        {
            get { return pipeName; }
            set { pipeName = value; }
        }

        public Boolean Running
        {
            get { return running; }
        }

        public delegate void MessageReceivedHandler(Client client, String message);
        public event MessageReceivedHandler MessageReceived;

        public PipeServer()
        {
            clients = new List<Client>();
        }

        public void Start()
        {
            shouldStop = false;
            listenThread = new Thread(ListenForClients);
            listenThread.Start();
            running = true;
        }

        public void Stop()
        {
            shouldStop = true;
            // shouldStop is set first so that the loops exit at their next check. The disconnect
            // applies to the handle created last by the listen loop.
            // Connecting once wakes a listener that is waiting for a client.
            using (SafeFileHandle wake = CreateFile(pipeName, GENERIC_READ_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero)) { }
            lock (clients)
                foreach (Client c in clients)
                    if (c.stream != null)
                        c.stream.Close();
            DisconnectNamedPipe(clientHandle);
            running = false;
        }

        /// <summary>
        /// Each iteration creates a fresh pipe instance, so one instance serves one client. An
        /// invalid handle, or a failed connect other than ERROR_PIPE_CONNECTED, ends the loop and
        /// the thread without raising an error.
        /// </summary>
        private void ListenForClients()
        {
            while (!shouldStop)
            {
                clientHandle =
                    CreateNamedPipe(
                        pipeName,
                        DUPLEX | FILE_FLAG_OVERLAPPED,
                        0,
                        255,
                        BUFFER_SIZE,
                        BUFFER_SIZE,
                        0,
                        IntPtr.Zero);

                if (clientHandle.IsInvalid)
                    return;

                int success = ConnectNamedPipe(clientHandle, IntPtr.Zero);

                if (success == 0 && Marshal.GetLastWin32Error() != ERROR_PIPE_CONNECTED)
                    return;

                Client c = new Client();
                c.handle = clientHandle;

                lock (clients)
                    clients.Add(c);

                Thread readThread = new Thread(Read);
                readThread.Start(c);
            }
        }

        private void Read(object clientObj)
        {
            Client c = (Client)clientObj;
            // isAsync true matches the FILE_FLAG_OVERLAPPED the instance was created with. The
            // stream is created on this thread, so SendMessage and Stop skip the client until it
            // exists.
            c.stream = new FileStream(c.handle, FileAccess.ReadWrite, BUFFER_SIZE, true);

            byte[] readBuffer = new byte[BUFFER_SIZE];

            while (!shouldStop)
            {
                int bytesRead = 0;

                try
                {
                    // Read returns up to BUFFER_SIZE bytes as they arrive, so one event may carry
                    // part of a message or several messages. An exception, for example when Stop
                    // closes the stream, or 0 bytes after a disconnect, ends the loop.
                    bytesRead = c.stream.Read(readBuffer, 0, BUFFER_SIZE);
                }
                catch
                {
                    break;
                }

                if (bytesRead == 0)
                    break;

                // The handler runs on this client's read thread.
                if (MessageReceived != null)
                    MessageReceived(c, Encoding.Default.GetString(readBuffer, 0, bytesRead));
            }

            c.stream.Close();
            c.handle.Close();

            lock (clients)
                clients.Remove(c);
        }

        /// <summary>
        /// Encodes the message once and writes to each client while holding the lock. A slow client
        /// therefore delays the others, and a write exception propagates to the caller before later
        /// clients are written.
        /// </summary>
        public void SendMessage(String message)
        {
            lock (clients)
            {
                byte[] bytes = Encoding.Default.GetBytes(message);

                foreach (Client c in clients)
                {
                    if (c.stream == null)
                        continue;
                    c.stream.Write(bytes, 0, bytes.Length);
                    c.stream.Flush();
                }
            }

        }

        public class Client
        {
            public SafeFileHandle handle;
            public FileStream stream;
        }
    }
}
