/*
 * Keeps a game client in step with a server by exchanging binary UDP packets. Local build and item
 * actions get numbers from a running counter and wait in a queue. sendPacket is throttled by frame
 * time and writes the player position, the highest server sequence applied and every queued action
 * into one reused buffer. receivePackets drops the queued actions the server acknowledges, shows
 * or hides eight remote player slots and applies server updates newer than the last one applied.
 * setupUDPClient must run before either, because both use the socket and endpoint it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;

/// <summary>
/// The numeric order is part of the wire format: each value travels as one byte and is cast back on
/// receipt, so BuildNew is 0 and ObjectRem is 3.
/// </summary>
public enum UpdateType{BuildNew, BuildRem, ObjectNew, ObjectRem};

internal class UDPGameConnection
{   
   private string IP;
   public int port;
   /// <summary>
   /// Counts down by frame time in sendPacket; it starts at zero, so the first call sends at once.
   /// </summary>
   private float timeUntilNextPacket;
   private const float packetDelay = 0.1f; // in seconds
   private IPEndPoint remoteEndPoint;
   private UdpClient client;

   /// <summary>
   /// One buffer and writer serve every outgoing packet; each send rewinds to zero and sends only
   /// the bytes written, so leftovers beyond that are ignored.
   /// </summary>
   private MemoryStream ms;
   private BinaryWriter bw;

  // The server sequence - Any updates with the same or lesser sequence numbers are considered old already.
   private int svSeq;

  // Updates which the server has not yet acknowledged
   private List<Build> unsentUpdates = new List<Build>();

   private NetworkedPlayersSystem ps = new NetworkedPlayersSystem ();
   /// <summary>
   /// Next number to hand out; actions therefore start at 1 and rise by one per queued action.
   /// </summary>
   private int oseq = 1; // Will be one for true deltas on first updatey

   public UDPGameConnection (string ip, int port)
   {
      ms = new MemoryStream ();
      bw = new BinaryWriter (ms);
      IP = ip;
      this.port = port;
   }

   public void shutdownGame ()
   {
      if (client != null) {
         // Rewinds the shared buffer and writes a final packet of four identical words.
         ms.Position = 0;
         bw.Write (4284039751u);
         bw.Write (4284039751u);
         bw.Write (4284039751u);
         bw.Write (4284039751u);
         
         int packetLength = (int)ms.Position;
         // GetBuffer exposes the whole backing array, so the length limits the send to the bytes
         // just written.
         client.Send (ms.GetBuffer(), packetLength, remoteEndPoint);
         client.Close ();
      }
      // Runs even without a socket, so remote players are released either way.
      ps.freeAllNetPlayers (); // Reset the network stuff

   }

   public void setupUDPClient ()
   {
      // IPAddress.Parse accepts only a literal address and throws on anything else; no name lookup
      // happens.
      remoteEndPoint = new IPEndPoint (IPAddress.Parse (IP), port);
      client = new UdpClient ();
   }
   
   public void receivePackets ()
   {
      // At most one datagram is read per call, so calling once a frame handles one packet per
      // frame.
      if (client.Available > 0) {
         try {
            IPEndPoint ip = null;
            byte[] recv = client.Receive (ref ip);
            // Equals compares address and port, so datagrams from any other sender are dropped.
            if (!remoteEndPoint.Equals (ip)) {
               return; // Not from the game server
            }
            Debug.Log ("UDP: Received " + recv.Length + " bytes");

            MemoryStream recvStream = new MemoryStream (recv);
            BinaryReader br = new BinaryReader (recvStream);
            
            // Header
            int testCode = br.ReadInt32 ();
            int headerLength = br.ReadInt32 ();
            Debug.Log ("UDP : header len " + headerLength + " real len " + recv.Length);
            
            // Every queued action numbered at or below the ack is removed; i-- keeps the index on
            // the element that shifts into the removed slot.
            int ack = br.ReadInt32 ();
            int i;
            for (i=0; i < unsentUpdates.Count; i++) {
               Build b = unsentUpdates[i];
               if (b.buildSequence <= ack) {
                  unsentUpdates.RemoveAt (i);
                  i--;
               }
            }
            
            // Player updates
            byte pActive = br.ReadByte ();
            int pCount = 0;
            int j;
            for (j = 0; j < 8; j++) {
               // All eight slots are registered every packet, so absent players are hidden rather
               // than left stale.
               NetPlayer netPlayer = ps.registerPlayer (j);
               if (((pActive >> j) & 1) == 0) {
                  netPlayer.gameObject.active = false;
                  continue; // No such player here
               }
               
               pCount++;  
               netPlayer.gameObject.active = true;
               
               float x = br.ReadSingle ();
               float y = br.ReadSingle ();
               float z = br.ReadSingle ();
               Debug.Log ("UDP player pos " + x + " " + y + " " + z + " ");
               netPlayer.setPosition (x, y, z);
            }
            
            // Stats
            int baseUpdateId = br.ReadInt32 ();
            Debug.Log ("UDP stats: active players " + pCount + " base Udpate ID " + baseUpdateId);
            if (baseUpdateId > svSeq) {
               Debug.Log ("BASE UPDATE ID CHANGED!!!");
               svSeq = baseUpdateId;
            }
            
            // Incremental updates
            int uCount = br.ReadByte ();
            if (uCount > 0) {
               int sequence = br.ReadInt32 ();
               int k;
               for (k = 0; k < uCount; k++) {
                  int seq = sequence + k; // Sequence for this update
                  // The cast does not check range, so any value other than the two build types
                  // falls into the object branch.
                  int type = br.ReadByte (); // Update type
                  UpdateType ut = (UpdateType)type;
                  
                  if (ut == UpdateType.BuildNew || ut == UpdateType.BuildRem) {
                     // Fields are read before the sequence check so the stream stays aligned with
                     // the next update even when this one is skipped.
                     int buildtype = br.ReadByte ();
                     int bx = br.ReadInt16 ();
                     int by = br.ReadInt16 ();   
                     int bz = br.ReadInt16 ();
                     int brotIdx = br.ReadByte ();
                     
                     // Value is newer then the last one we received from this or original base
                     if (seq > svSeq) {
                        // Apply it
                        BuildableType btype = (BuildableType)buildtype;
                        svSeq = seq;
                        if (ut == UpdateType.BuildNew)
                           BuildSystem.Singleton.spawnOnGrid (btype, bx, by, bz, brotIdx, false);
                        else 
                           BuildSystem.Singleton.deleteOnGrid (btype, bx, by, bz, brotIdx);
                     }
                  } else {  
                     
                     // Object part
                     int itemType = br.ReadByte ();
                     // An object record is a type byte, three position floats and four rotation
                     // floats in x, y, z, w order.
                     float x = br.ReadSingle ();
                     float y = br.ReadSingle ();
                     float z = br.ReadSingle ();
                     float r1 = br.ReadSingle ();
                     float r2 = br.ReadSingle ();
                     float r3 = br.ReadSingle ();
                     float r4 = br.ReadSingle ();
                     
                     
                     if (seq > svSeq) {
                        ItemType itType = (ItemType)itemType;
                        if (ut == UpdateType.ObjectRem) { // Object remove
                           PlayerSystem.Singleton.destroyObjectOfTypeAt (itType, x, y, z);
                        } else if (ut == UpdateType.ObjectNew) {// Object spawn
                           Debug.Log ("Received oject spawn");
                           GameObject g = ItemSystem.createItemOfType (itType);
                           if (g == null) {
                              Debug.Log ("UDPGAmeConn: Recive: failed to create " + itType.ToString ());
                           } else {
                              g.transform.position = new Vector3 (x, y, z);
                              g.transform.rotation = new Quaternion (r1, r2, r3, r4);
                           }
                        }
                        // svSeq advances even when the item could not be created, so that update
                        // is not reapplied.
                        svSeq = seq;
                     }
                  }
               }
            }
         
         } catch (Exception e) {
            // A truncated packet ends here with an end-of-stream error; updates applied before the
            // failure stay applied.
            Debug.Log ("UDP: failed to read packet: " + e.Message);
         }
      }
   }

   // Sequence the update and mark it as not yet sent!
   private void scheduleNextUpdate (Build b)
   {
      // Each queued action is resent in every packet until an incoming ack covers its number.
      b.buildSequence = oseq;
      oseq++;
      unsentUpdates.Add (b);
   }

   // Called for local player when action happens
   public void onLocalPlayerBuild (BuildableType type, int x, int y, int z, int rotIndex)
   {      
      Build b = new Build ();
      b.ut = UpdateType.BuildNew;
      b.type = type;
      b.x = x;
      b.y = y;
      b.z = z;
      b.rotIndex = rotIndex;
      scheduleNextUpdate (b);
   }

   public void onLocalPlayerPlacedItem (ItemType it, Vector3 position, Quaternion q)
   {
      Build b = new Build ();
      b.ut = UpdateType.ObjectNew;
      b.iType = it;
      b.pos = position;
      b.rot = q;
      scheduleNextUpdate (b);
   }

   public void onLocalPlayerDestroyedObject (ItemType it, Vector3 pos)
   {
      Build b = new Build ();

      b.ut = UpdateType.ObjectRem;
      b.iType = it;
      b.pos = pos;
      scheduleNextUpdate (b);
   }

   public void onLocalPlayerDestroyedBuildable (BuildableType type, int x, int y, int z, int rotIndex)
   {
      Build b = new Build ();
      b.ut = UpdateType.BuildRem;
      b.type = type;
      b.x = x;
      b.y = y;
      b.z = z;
      b.rotIndex = rotIndex;
      scheduleNextUpdate (b);
   }

   public void sendPacket ()
   {
      // Send an update only every 100 ms - every frame is way too much
      timeUntilNextPacket -= Time.deltaTime;
      if (timeUntilNextPacket > 0) {
         return; // Not yet
      }

      // Write packet to mem buffer
      ms.Position = 0;
      // Header: a fixed marker, then a length placeholder that is overwritten once the body is
      // known.
      bw.Write (549653); // magic code
      bw.Write (0); // total packet length - gets filled at the end
      
      // Write player updates
      Vector3 pos = PlayerMovement.Singleton.transform.position;
      bw.Write (pos.x);
      bw.Write (pos.y);
      bw.Write (pos.z);

      // Send an ack for the updates that we received last
      bw.Write (svSeq);
      // Removal keeps the queue as the newest contiguous numbers, so this yields the first queued
      // one; oseq 6 with two queued gives 4.
      bw.Write (oseq - unsentUpdates.Count); 
      bw.Write (unsentUpdates.Count);
      int i;
      for (i=0; i < unsentUpdates.Count; i++) {
         Build b = unsentUpdates [i];
         bw.Write ((byte)b.ut);
         if (b.ut == UpdateType.BuildNew || b.ut == UpdateType.BuildRem) {
            bw.Write ((byte)b.type);
            // Grid coordinates are narrowed to 16 bits, matching the Int16 reads on receipt.
            bw.Write ((short)b.x);
            bw.Write ((short)b.y);
            bw.Write ((short)b.z);
            bw.Write ((byte)b.rotIndex);
         } else { // Object spawn or remove
            bw.Write ((byte)b.iType);
            bw.Write (b.pos.x);
            bw.Write (b.pos.y);
            bw.Write (b.pos.z);
            bw.Write (b.rot.x);
            bw.Write (b.rot.y);
            bw.Write (b.rot.z);
            bw.Write (b.rot.w);
         }
      }
      
      int packetLength = (int)ms.Position;
      // The length counts the header; with an empty queue it is 4+4+12+4+4+4 = 32 bytes.
      bw.Seek (4, SeekOrigin.Begin);
      bw.Write (packetLength);
      client.Send (ms.GetBuffer(), packetLength, remoteEndPoint);
      // Any overshoot below zero is discarded, so gaps between sends are at least 0.1 s.
      timeUntilNextPacket = packetDelay;
   }
}
