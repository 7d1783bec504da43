/*
 * Holds one process-wide queue of JSON strings built from session events. AddMessage picks a
 * writer for the event type and drops any event that produces no text; the rest are enqueued.
 * Document events use hand-built writers, while platform, reader and transaction events use plain
 * JsonSerializer. RemoveMessage takes out the oldest message. Start and Stop flip a shared static
 * state: while it is Stopped new events are dropped, and Stop also discards everything already
 * queued. The queue, the instance and the state are static and created once in the static
 * constructor, so every caller of Instance works on the same data.
 */
using CaldaVel.MiteTia.SDK.Events;
using System;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using System.Text.Json;

namespace SentinelWebService
{
    /// <summary>
    /// Thread safe singleton class for the message Queue
    /// </summary>
    public sealed class MessageQueue
    {
        #region Members

        /// <summary>
        /// ConcurrentQueue allows enqueue and dequeue from different threads without an explicit
        /// lock, and it returns messages in the order they were added.
        /// </summary>
        private static ConcurrentQueue<string> msgQueue;

         [DataMember]
        private static readonly MessageQueue instance;

        /// <summary>
        /// This is initialised to Started, so messages are accepted even before Start is first
        /// called.
        /// </summary>
        private static MessageQueueState mQueueState { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        /// </summary>
        static MessageQueue()
        {
            // The static constructor runs once, the first time the type is used, so the instance
            // and queue exist before Instance can hand them out.
            instance = new MessageQueue();
            msgQueue = new ConcurrentQueue<string>();
            mQueueState = MessageQueueState.Started;
        }

        /// <summary>
        /// Constructor for MessageQueue (singleton)
        /// </summary>
        private MessageQueue()
        {
        }

        /// <summary>
        /// Message queue state
        /// </summary>
        public enum MessageQueueState
        {
            Started, //The queue is operational
            Stopped //Stopped. Does not return messages, Does not add any new messages
        }

        #endregion

        #region Properties

        public static MessageQueue Instance { get { return instance; } }

        #endregion

        #region Methods

        /// <summary>
        /// Add message to queue
        /// </summary>
        /// <param name="e">Message to add</param>
        public void AddMessage(MiteTiaSessionEventArgs e)
        {

            // The state is checked before any serialization, so a stopped queue does no JSON work
            // for events it will drop.
            if (mQueueState == MessageQueueState.Stopped)
            {
                Log.Debug("MessageQueue::AddMessage() - Message queue is already stopped, message will be dropped");
                return;
            }

            string strMessage = "";

            //Create JSON string message
            switch (e.EventType)
            {

                // Some cases, such as this one, leave strMessage empty. They are logged here and
                // then rejected by the empty-message check below.
                case MiteTiaSessionEventType.MiteTiaAll:
                    Log.Debug("MessageQueue::AddMessage() - All");
                    break;

                case MiteTiaSessionEventType.None:
                    // The logged length is always 0 here, because nothing has been written to
                    // strMessage yet.
                    Log.Debug("MessageQueue::AddMessage() - None length: {0}", strMessage.Length);
                    break;

                case MiteTiaSessionEventType.DocumentAlert:
                    strMessage = DocumentAlertEventArgsWriter.Write(e as DocumentAlertEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentImage:
                    strMessage = DocumentImageEventArgsWriter.Write(e as DocumentImageEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentAughtToBeAccepted:
                    // Several event types share DocumentEventArgsWriter, because each of them is
                    // cast to DocumentEventArgs before writing.
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentDigitalSignatureResult:
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    // For this event type an empty result is logged here and again by the general
                    // check below, which then drops it.
                    if (String.IsNullOrEmpty(strMessage))
                    {
                        Log.Error("MessageQueue::AddMessage() - Event type {0} has no information.", e.EventType.ToString());
                    }
                    break;

                case MiteTiaSessionEventType.DocumentReady:
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentField:
                    strMessage = DocumentFieldEventArgsWriter.Write(e as DocumentFieldEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentPresentationRequest:
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentReviewRequest:
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    break;

                // DocumentSample produces no text, so such events are always dropped by the empty
                // check below.
                case MiteTiaSessionEventType.DocumentSample:
                    break;

                case MiteTiaSessionEventType.DocumentTampered:
                    strMessage = DocumentEventArgsWriter.Write(e as DocumentEventArgs);
                    break;

                case MiteTiaSessionEventType.DocumentRegion:
                    strMessage = DocumentRegionEventArgsWriter.Write(e as DocumentRegionEventArgs);
                    break;

                case MiteTiaSessionEventType.PlatformError:
                    // The generic Serialize overload uses the static type it is given, so the `as`
                    // cast decides which public properties are written.
                    strMessage = JsonSerializer.Serialize(e as PlatformErrorEventArgs);
                    break;

                case MiteTiaSessionEventType.PlatformStatus:
                    strMessage = JsonSerializer.Serialize(e as PlatformStatusEventArgs);
                    break;

                case MiteTiaSessionEventType.ReaderCalibrationRequest:
                    // Here e keeps its declared type MiteTiaSessionEventArgs, so only that type's
                    // public properties are written.
                    strMessage = JsonSerializer.Serialize(e);
                    break;

                case MiteTiaSessionEventType.ReaderInserted:
                    strMessage = JsonSerializer.Serialize(e);
                    break;

                case MiteTiaSessionEventType.ReaderLightingChanged:

                    Log.Debug("MessageQueue::AddMessage() - ReaderLightingChanged length: {0}", strMessage.Length);
                    break;

                case MiteTiaSessionEventType.ReaderKeyAction:
                    strMessage = JsonSerializer.Serialize(e as ReaderKeyRequestEventArgs);
                    break;

                case MiteTiaSessionEventType.ReaderRemoved:
                    strMessage = JsonSerializer.Serialize(e);
                    break;

                case MiteTiaSessionEventType.ReaderReset:
                    strMessage = JsonSerializer.Serialize(e);
                    break;

                case MiteTiaSessionEventType.ReaderStatus:
                    strMessage = JsonSerializer.Serialize(e as ReaderStatusEventArgs);
                    break;

                case MiteTiaSessionEventType.TransactionAborted:
                    strMessage = JsonSerializer.Serialize(e as TransactionEventArgs);
                    break;

                case MiteTiaSessionEventType.TransactionStarted:
                    strMessage = JsonSerializer.Serialize(e as TransactionEventArgs);
                    break;

                default:
                    break;
            }

            // A case that wrote nothing and a writer that returned "" both end here. The queue
            // therefore never receives null or empty entries.
            if (String.IsNullOrEmpty(strMessage))
            {
                Log.Error("MessageQueue::AddMessage() - Event type {0} has no information. it is not be handled", e.EventType.ToString());
                return;
            }
            
            //Add message to queue
            msgQueue.Enqueue(strMessage);
        }

        /// <summary>
        /// Method that clean the queue
        /// </summary>
        private void CleanQueue()
        {
            // Removes and discards items one at a time until IsEmpty reports that none are left.
            while (!msgQueue.IsEmpty)
            {
                _ = msgQueue.TryDequeue(out _);
            }
        }

        /// <summary>
        /// Method to stop the queue
        /// Will stop adding messages and remove all messages from the queue
        /// </summary>
        public void Stop()
        {
            Log.Debug("MessageQueue::Stop() - Stop and clean the message queue");
            // Stopped is set before the queue is emptied. AddMessage calls that check the state
            // after this point drop their events instead of adding to a queue that is being
            // cleared.
            mQueueState = MessageQueueState.Stopped;
            CleanQueue();
        }

        /// <summary>
        /// Method to Start the queue
        /// </summary>
        public void Start()
        {
            Log.Debug("MessageQueue::Start - Start the message queue");
            // Start only reopens the queue to new messages; events dropped while it was stopped
            // are not recovered.
            mQueueState = MessageQueueState.Started;
        }

        /// <summary>
        /// Remove a message and return it
        /// </summary>
        /// <returns></returns>
        public string RemoveMessage()
        {
            string strMessage;

            //Remove message from queue
            _ = msgQueue.TryDequeue(out strMessage);

            // When the queue is empty, TryDequeue sets the out value to null. A null return
            // therefore means no message is waiting, and callers must handle it.
            return strMessage;
        }
        #endregion
    }
}
