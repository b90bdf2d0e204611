/*
 * Provides a network clock. At each sync it stores PhotonNetwork.time and the local fixed time,
 * then reports that server time plus the local time passed since. It syncs when joining a room or
 * on the first read, clears the sync on leaving, and syncs again in FixedUpdate when the clock
 * drifts more than one second from PhotonNetwork.time.
 */
using UnityEngine;

public class NetworkTimer : MonoBehaviour {
	bool syncDone = false;
	
	double syncTimestampServer = 0;
	double syncTimestampFixedTime = 0;
	
	double timeFromLastSync{
		get{
			return Time.time - syncTimestampFixedTime;
		}
	}
	
	public double time{
		get{
			if(!syncDone){
				SyncTimer();
			}
			
			return syncTimestampServer + timeFromLastSync;
		}
	}
	
	void OnJoinedRoom(){
		SyncTimer();
	}
	
	void OnLeftRoom(){
		syncDone = false;
	}
	
	void SyncTimer () {
		syncDone = true;
		
		if(!PhotonNetwork.connected){
			Debug.LogWarning("error while sync network time");
		}
				
		syncTimestampServer = PhotonNetwork.time;
		syncTimestampFixedTime = Time.fixedTime;
	}

	void FixedUpdate () {
		if(PhotonNetwork.connected){
			if(System.Math.Abs(time - PhotonNetwork.time) > 1f){
				SyncTimer();
			}
		}
	}
}
