/*
 * Exits with 0 after one echo round trip. It exits with 1 when no target is picked, the connection
 * fails, or an InvalidOperationException is thrown. The dialog is disposed before connecting, with
 * the chosen target already copied out. The message carries one string under the ECHO type, and
 * the reply's string is read back.
 */
using System;
using System.Windows.Forms;
using RCHostManaged;
using Message = RCHostManaged.Message;

namespace TargetManagerExample
{
    /// <summary>
    /// Picks a target in the target manager dialog (double-click it), connects to it with the
    /// identifier given on the command line and prints what came back.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Without an argument the machine name serves as the identifier.
            string identifier = args.Length > 0 ? args[0] : Environment.MachineName;

            Target target;
            using (TargetManagerDialog dialog = new TargetManagerDialog(new TargetManager()))
            {
                // Cancelling and confirming with no selection both end with exit code 1.
                if (dialog.ShowDialog() != DialogResult.OK || dialog.SelectedTarget == null)
                {
                    Console.WriteLine("No target picked.");
                    return 1;
                }
                target = dialog.SelectedTarget;
            }

            Console.WriteLine("Connecting to " + target + " as '" + identifier + "'");
            try
            {
                TargetConnection connection = new TargetConnection(target, identifier);
                if (!connection.Connected)
                {
                    Console.WriteLine("Could not connect.");
                    return 1;
                }
                Console.WriteLine("Handshake accepted by " + connection.RemoteEndPoint);

                MessageContentWriter writer = new MessageContentWriter();
                writer.Write("hello from the editor");
                connection.Send(new Message(new MessageType("ECHO"), writer));
                Message reply = connection.Receive();
                string text = null;
                // The reader fills text through the ref parameter.
                new MessageContentReader(reply).ReadString(ref text);
                Console.WriteLine("Received " + reply.Type + ": " + text);
                // Reached only when Send and Receive both succeed.
                connection.Close();
                return 0;
            }
            catch (InvalidOperationException e)
            {
                // Only this exception type becomes exit code 1; any other leaves Main unhandled.
                Console.WriteLine("Connection refused: " + e.Message);
                return 1;
            }
        }
    }
}
