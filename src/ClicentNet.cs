/*
 * Keeps one TCP connection to a game server, sends framed Datagram packets on it and reads framed
 * replies in the background. Connect starts an asynchronous connect, then blocks for up to 500 ms
 * on an event that ConnectCallback sets; on success it starts the receive loop. ReciveCallback
 * reads each packet into a StateObject, first the 6-byte head and then the body, decodes it and
 * puts it on MessageManger.MessageRecv before starting a fresh read. A send or receive failure
 * while status is true sets quit. Update then shows a dialog and retries ReConnect on a timer. The
 * status and quit flags are written from socket callback threads and read on the main thread.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using Pathfinding.Serialization.JsonFx;


public class ClicentNet : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and used by other classes as the single shared client.
	/// </summary>
	public static ClicentNet mIns = null;
    public static Datagram obj;

    /// <summary>
    /// Connect reads this and prot on every call, so a change takes effect at the next connect.
    /// </summary>
    public string address = "192.168.1.90";
	public int prot = 10080;

    /// <summary>
    /// IPConnect assigns the new socket through this property, so it and _socket always hold the
    /// same object.
    /// </summary>
    public Socket socket{
        get{
            return _socket;
        }
        set{
            _socket = value;
        }
    }
    private Socket _socket = null;
    /// <summary>
    /// True only after a successful Connect. MessageSend and DropConnection clear it before raising
    /// quit, so one drop starts only one reconnect cycle. MessageManger's worker thread handles its
    /// queues only while this is true.
    /// </summary>
    public bool status = false;
    /// <summary>
    /// Reset to 0 by Connect when a connection succeeds.
    /// </summary>
    public int reconnectCount = 0;
    //超时机制判断状态
    private ManualResetEvent TimeoutObject = new ManualResetEvent(false);
    //判断连接是否成功
    private bool IsConnectionSuccessful;
    
	//登出
	private bool quit = false;
	private float NetErrorBeginTime;
    
    // Use this for initialization  
    public void Awake() {
        mIns = this;
    }
    /// <summary>
    /// true：已连接
    /// </summary>
    /// <returns></returns>
    public bool getConnectStatus()
    {
        // Needs a socket. Before the first Connect, _socket is null and this throws.
        return _socket.Connected;
    }
    //异步连接
    private bool IPConnect(string address,int remotPort)
    {
        // Only a FormatException from IPAddress.Parse is caught and turned into false; other
        // exceptions reach the caller. Connect ignores the result, so a bad address shows up as
        // the 500 ms wait expiring and status false.
        try
        {
            //开始连接，重置TimeoutObject为无信号
            TimeoutObject.Reset();
            //创建一个IPAddress对象，该对象包含一个制定的地址，该地址定义上次连接的服务器名或服务器地址
            IPAddress ipAddress = IPAddress.Parse(address);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, remotPort);
            socket = new Socket(remoteEP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            
            // The outcome is reported only through ConnectCallback, which sets TimeoutObject and
            // releases the wait in Connect.
            socket.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), _socket);

        }catch (FormatException)
        {
            return false;
        }
        
        return true;

    }
  
    //连接
    public bool  Connect()
    {
         // Closes an existing live connection first, so each call starts from a new socket.
         if(_socket!=null && _socket.Connected) {
            socket.Close();
            socket = null;
        }
        IPConnect(address,prot);
        //等待连接上判断  超时判断，异步连接等待判断
          if (TimeoutObject.WaitOne(500, false))
        {

            
            if (IsConnectionSuccessful)
            {
                // The receive loop must be running before the caller starts exchanging packets.
                MessageRecive();
                reconnectCount = 0;
                return status = true;
                
            }
            return status = false;
       
        }
        else
        {
            //超时异常
            return status = false;

        }
       

    }

    // 关闭连接
    public void CloseConnect()
    {
        // Clearing threadRun ends MessageManger's worker loop at its next check. This only happens
        // when the socket is still connected.
        if (_socket != null && _socket.Connected)
        {
            MessageManger.mIns.threadRun = false;
            _socket.Close();
        }
    }

    /// <summary>
    /// 发送信息
    /// </summary>
    public void MessageSend(Datagram packge)
    {
        try
        {
            // The head and then the body are serialized into memory and sent as one array. The
            // array is HEAD_LEN (6) plus bodyLen bytes, so bodyLen must equal what WriteBody
            // writes. Example: a body of 20 bytes gives a 26-byte send.
            Stream ms = new MemoryStream();
            packge.WriteHead(ms);
            

            if (packge.bodyLen > 0)
            {
                packge._body.WriteBody(ms);
            }
            ms.Position = 0;
            byte[] data = new Byte[packge.bodyLen + 6];
            // Poll with -1 waits with no time limit until the socket can be written.
            if (_socket.Poll(-1, SelectMode.SelectWrite))
            {
                ms.Read(data, 0, packge.bodyLen + 6);
                int outCount = _socket.Send(data);
                // If Send reports 0 bytes, the packet goes back on the send queue and the worker
                // thread tries it again on a later pass.
                if (outCount == 0)
                {
                    lock (MessageManger.MessageSends) MessageManger.MessageSends.Enqueue(packge);
                }
            }
        }
        catch (Exception ex)
        {
            //断线重连
            Debug.Log("-----------------------------------------------"+ex.Message);
            // Closes the socket on any error. quit is raised only if the client was connected, so
            // Update starts the reconnect cycle once.
            _socket.Close();
            if (status){
				status = false;
                quit = true;
            }
        }
    }

    /// <summary>
    /// 收信
    /// </summary>
    public void MessageRecive()
    {
        try
        {   
            // Each packet gets a new StateObject. Its Datagram starts with bodyLen -1, which marks
            // that the head is still being read.
            StateObject state = new StateObject();
            state.workSocket = _socket;
            
            // Asks for exactly HEAD_LEN bytes at offset 0, so a read never runs into the next
            // packet.
            _socket.BeginReceive(state.buffer, 0, Datagram.HEAD_LEN, SocketFlags.None,
                            new AsyncCallback(ReciveCallback), state);
        }
        catch (Exception)
        {
            // The exception is only logged, and no further read is started.
            Debug.Log("====================================================RECIVE");
        }
    }

    // 异步连接
    private void ConnectCallback(IAsyncResult ar)
    {
        // Runs on a thread-pool thread and judges success from _socket.Connected alone, then wakes
        // the thread waiting in Connect.
        if (!_socket.Connected)
        {
            IsConnectionSuccessful = false;
        }
        else
        {
            IsConnectionSuccessful = true;
        }

        TimeoutObject.Set();//主线程继续执行
    }
    /// <summary>
    /// 断线重连
    /// </summary>
    static int couter;
    /// <summary>
    /// Started by Update through InvokeRepeating. On success it sends a reconnect packet with the
    /// stored player name, stops the repeats and hides the reconnect dialog.
    /// </summary>
    private void ReConnect()
    {
        if(Connect())
        {
            MessageManger.mIns.Reconnect(LocalValue.mIns.name);
            CancelInvoke("ReConnect");
            DialogController.mIns.ReconnectDialogHide();
            couter = 0;
        }
        couter++;

        // When couter reaches 5, retrying stops and dialog 10030 offers a re-login through
        // GameController.
        if (couter >= 5)
        {
            CancelInvoke("ReConnect");
            DialogController.mIns.ReconnectDialogHide();
            DialogController.mIns.DialogControllerShow(10030, GameController.mIns.ReLogin);
            couter = 0;
        }
    }
    /// <summary>
    /// 异常断开的网络处理
    /// </summary>
    public void Update()
    {
        // quit is set from socket threads. Handling it here keeps the dialog and InvokeRepeating
        // on Unity's main thread. The first retry comes after 1 s, then one every 15 s.
        if (quit)
        {
            quit = false;
            DialogController.mIns.DialogControllerShow(10022);
            InvokeRepeating("ReConnect",1f,15f);
        }
    }

    public void OnDestroy()
    {
        // Clearing status before closing means a receive callback that fails because of this close
        // does not raise quit and start a reconnect.
        status = false;
        CloseConnect();
    }
    

    /// <summary>
    /// Shared drop path for ReciveCallback. It closes the socket and raises quit only if the client
    /// was connected.
    /// </summary>
    private void DropConnection(Socket socket)
    {
        socket.Close();
        if (status)
        {
            status = false;
            quit = true;
        }
    }

    /// <summary>
    /// 异步读取数据
    /// </summary>
    /// <param name="result"></param>
    private void ReciveCallback(IAsyncResult result)
    {
        // A negative so.packge.bodyLen means the head is still being read; zero or more means the
        // body is being read.
        StateObject so = (StateObject)result.AsyncState;
        Socket socket = so.workSocket;

        int bytesRead;
        try
        {
            bytesRead = socket.EndReceive(result);
        }
        catch (Exception ex)
        {
            // the socket was closed or reset: the receive loop ends here (a drop while connected asks for a reconnect)
            Debug.Log("ReciveCallback: " + ex.Message);
            DropConnection(socket);
            return;
        }
        if (bytesRead > 0)
        {
            if (so.packge.bodyLen < 0)
            {
                // In the head phase reciveoffset counts head bytes. Example: a first read of 4
                // bytes leads to a read of the remaining 2 at offset 4.
                so.reciveoffset = so.reciveoffset + bytesRead;
                if (so.reciveoffset < Datagram.HEAD_LEN)
                {
                    // the head came in part: read the rest of it
                    socket.BeginReceive(so.buffer, so.reciveoffset, Datagram.HEAD_LEN - so.reciveoffset, SocketFlags.None,
                            new AsyncCallback(ReciveCallback), so);
                    return;
                }
                // The full 6-byte head is decoded. ReadHead sets bodyLen and chooses the body type
                // from cmd.
                byte[] data = new byte[Datagram.HEAD_LEN];
                Array.Copy(so.buffer,data,Datagram.HEAD_LEN);
                Stream headInputstream = new MemoryStream(data);
                so.packge.ReadHead(headInputstream);

                // A negative length from the server cannot be framed, so the connection is
                // dropped.
                if (so.packge.bodyLen < 0)
                {
                    DropConnection(socket);
                    return;
                }

                // A packet with no body is complete at this point. It is queued as is, and a new
                // read starts for the next head.
                if (so.packge.bodyLen == 0)
                {
                    lock (MessageManger.MessageRecv) MessageManger.MessageRecv.Enqueue(so.packge);
                    so = null;
                    MessageRecive();
                    return;
                }
                
                so.reciveByte = new byte[so.packge.bodyLen];
                // Reads in the head phase never ask for more than HEAD_LEN bytes, so reciveoffset
                // is exactly HEAD_LEN here and this copy is 0 bytes. The whole body comes from
                // later reads.
                int headBodyLen = Math.Min(so.reciveoffset - Datagram.HEAD_LEN, so.packge.bodyLen);
                //保留读取body部分
                System.Array.Copy(so.buffer, Datagram.HEAD_LEN, so.reciveByte, 0, headBodyLen);
                //读取到body部分，继续读取，最后不足补全

                if (headBodyLen < so.packge.bodyLen)
                {
                    // From here on reciveoffset counts body bytes already stored in reciveByte.
                    so.reciveoffset = headBodyLen;
                    //continue: read no more than this packet's remaining bytes
                    socket.BeginReceive(so.buffer, 0, Math.Min(StateObject.BufferSize, so.packge.bodyLen - so.reciveoffset), SocketFlags.None,
                            new AsyncCallback(ReciveCallback), so);
                }
                else
                {
                    // The whole body came in with the head, so it is decoded and queued right
                    // away.
                    Stream bodyInputstream = new MemoryStream(so.reciveByte);
                    so.packge._body.ReadBody(bodyInputstream);
                    lock (MessageManger.MessageRecv) MessageManger.MessageRecv.Enqueue(so.packge);
                    so = null;
                    MessageRecive();
                    return;
                }


            }
            else
            {
                // Body phase: allsize is the body byte count including this read.
                int allsize = so.reciveoffset + bytesRead;

                if (allsize < so.packge.bodyLen)
                {
                    // Appends this chunk from the scratch buffer after the bytes already
                    // collected.
                    System.Array.Copy(so.buffer, 0, so.reciveByte, so.reciveoffset, bytesRead);
                    so.reciveoffset = so.reciveoffset + bytesRead;
                    // Each read asks for at most 1024 bytes and never more than the body still
                    // needs. Example: a body of 3000 bytes arrives as reads of 1024, 1024 and 952.
                    socket.BeginReceive(so.buffer, 0, Math.Min(StateObject.BufferSize, so.packge.bodyLen - so.reciveoffset), SocketFlags.None,
                            new AsyncCallback(ReciveCallback), so);
                }
                else
                {
                    // This is the last chunk. Only the bytes still missing are copied. Example:
                    // bodyLen 3000 and offset 2048 give 952.
                    allsize = so.packge.bodyLen - so.reciveoffset;
                    System.Array.Copy(so.buffer, 0, so.reciveByte, so.reciveoffset, allsize);

                    Stream stream = new MemoryStream(so.reciveByte);
                    so.packge._body.ReadBody(stream);
                    lock (MessageManger.MessageRecv) MessageManger.MessageRecv.Enqueue(so.packge);
                    so = null;
                    MessageRecive();
                }
            }
        }
        else
        {
            // the server closed the connection
            DropConnection(socket);
        }
    }

}
/// <summary>
/// Receive state for one packet. It holds the socket, a 1024-byte scratch buffer, the body array
/// and the Datagram being filled. reciveoffset counts head bytes first, then body bytes.
/// </summary>
public class StateObject
{
    // Client  socket. 
    public Socket workSocket = null;
    // Size of receive buffer.  
    public const int BufferSize = 1024;

    public byte[] buffer = new byte[BufferSize];

    public byte[] reciveByte;
    public Datagram packge = new Datagram();
    public int reciveoffset;

    #region  
    public StateObject()
    {
    }
    ~StateObject()
    {
        workSocket = null;
    }
    #endregion

}
