/*
 * Moves packets between the game and ClicentNet through two static queues on a worker thread.
 * MessageRecv is filled by the receive callback; MessageSends is filled by the login, reconnect
 * and JSON send methods. Every 5 ms while the client is connected, the loop handles one received
 * packet and sends one queued packet. It also queues a heartbeat with cmd 255 about every 4 s.
 * Each queue operation locks its queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System;

public class MessageManger : MonoBehaviour {



	public static MessageManger mIns = null;
	public static Queue<Datagram> MessageSends = new Queue<Datagram>();
	//收消息  进入消息队列中
	public static Queue<Datagram> MessageRecv = new Queue<Datagram>();

	enum EntiyMsg{
		login = 208,
		reconnect = 126,
		battle = 192
	}
	//线程 开闭状态 
	public bool sendFlag = false;
	public bool threadRun = true;
	private Thread th;
	
	
	public void Awake(){
		mIns = this;
	}
	
	/// <summary>
	/// 处理接收到的消息
	/// </summary>
	/// <param name="dat"></param>
	private void recMsgObject(Datagram dat){
		
		try {
			
			// Only login and battle are acted on; reconnect replies and heartbeats pass through
			// unhandled. A failed cast or handler error is logged, and the loop keeps running.
			switch (dat.cmd) {

			
			case (int) EntiyMsg.login:
				if(((Infomation)(dat._body)).msg == 1){
					//成功登陆
					Debug.Log ("登录成功--------------------------");
				}
				
				break;
			
			
			case (int) EntiyMsg.battle:

				string strJson = ((MsgPackge)(dat._body)).strJson;
				BattleManager.mIns.BeAttackByOtherPlayer(strJson);
				break;
			}
		}catch(Exception e){
			Debug.LogException(e);
		}
	}



	public void Quit()
    {
		//未登录状态  退出
		//清楚数据
		Destroy(WebServer.mIns.gameObject);
		//清楚管理
		Application.LoadLevel ("LoginScene");

	}
    /// <summary>
    /// 线程循环体
    /// </summary>
    private void ThreadMessage()
    {
		// startTime marks the last heartbeat.
		DateTime startTime = DateTime.Now;
        while (threadRun)
        {
            if (ClicentNet.mIns.status)
            {
                DateTime curTime = DateTime.Now;
                // The count is read without the lock. This is safe enough here because only this
                // loop dequeues, so a non-zero count cannot drop to zero before Dequeue.
                if (MessageRecv.Count > 0)
                {
                    Datagram dat;
                    lock (MessageRecv) dat = MessageRecv.Dequeue();
                    recMsgObject(dat);
                }

                if (MessageManger.MessageSends.Count > 0)
                {
                    Datagram dat;
                    lock (MessageSends) dat = MessageManger.MessageSends.Dequeue();
                    ClicentNet.mIns.MessageSend(dat);

					// Sending can block, so the time is taken again after it for the heartbeat
					// check.
					curTime = DateTime.Now;
                }

				TimeSpan ts = curTime - startTime;
				// TimeSpan.Seconds is only the seconds part, but startTime is reset each time this
				// fires, so the gap stays near 4 s. The heartbeat has bodyLen 0 and goes out as a
				// bare 6-byte head.
				if(ts.Seconds>= 4){
					Datagram dat = new Datagram();
					dat.cmd = 255;
					dat.procotol = 0x00;
					dat.bodyLen = 0;
					startTime = curTime;
					lock (MessageSends) MessageManger.MessageSends.Enqueue(dat);
				}

            }
            // The 5 ms sleep limits each pass to at most one receive and one send.
            Thread.Sleep(5);

        }
    }

    /// <summary>
    /// 开启线程
    /// </summary>
    public void MessageThreadStart(string name)
    {
        
        th = new Thread(ThreadMessage);
        th.Start();
		// The thread starts first, but the login packet waits in the queue until status is true.
		SendUser (name);
    }

	
	public void SendUser(string name){
		Datagram dataGram = new Datagram ();
		dataGram.cmd = (int)EntiyMsg.login;
		dataGram.procotol = 0x00;

		CurrentUser user = new CurrentUser ();

		user.userId = LocalValue.mIns.playerID;
		user.userName = name;
		user.servicId = LocalValue.mIns.serviceID;

		// bodyLen must be set from GetSize before the packet is queued, because MessageSend sizes
		// its buffer from it.
		dataGram.bodyLen = user.GetSize ();
		dataGram._body = user;

		lock (MessageSends) MessageSends.Enqueue (dataGram);
	}
	//重连
	public void Reconnect(string name){
		Datagram dataGram = new Datagram ();
		dataGram.cmd = (int)EntiyMsg.reconnect;
		dataGram.procotol = 0x00;
		
		CurrentUser user = new CurrentUser ();
		
		user.userId = LocalValue.mIns.playerID;
		user.userName = name;
		user.servicId = LocalValue.mIns.serviceID;
		
		dataGram.bodyLen = user.GetSize ();
		dataGram._body = user;
		
		lock (MessageSends) MessageSends.Enqueue (dataGram);
	}

	/// <summary>
	/// Sends any cmd with a JSON body. carry 0 means no nested body, so the size is the JSON's
	/// UTF-8 bytes plus 3.
	/// </summary>
	public void SendMessage(string strJson,byte cmd){

		Datagram dataGram = new Datagram ();
		dataGram.cmd = cmd;
		dataGram.procotol = 0x00;

		MsgPackge mpg = new MsgPackge ();
		mpg.strJson = strJson;
		mpg.carry = 0x00;
		dataGram.bodyLen = mpg.GetSize ();
		dataGram._body = mpg;
		lock (MessageSends) MessageSends.Enqueue (dataGram);
	}
	
	
    /// <summary>
    /// 销毁时停止线程
    /// </summary>
	void OnDestroy(){
		
		// The loop ends at its next check. The thread is not joined.
		threadRun = false;
		th = null;
	}
}
