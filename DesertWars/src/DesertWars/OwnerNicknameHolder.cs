/*
 * When Photon instantiates this object, it injects dependencies and reads the nickname from slot 4
 * of the PhotonView's instantiation data. It then registers that nickname under a unit id derived
 * from the view id, and unregisters the id on destroy.
 */
using DesertWars;
using UnityDI;
using UnityEngine;

namespace DesertWars
{
	public class OwnerNicknameHolder : Photon.PunBehaviour
	{	
		[SerializeField]
		private PhotonView _photonView;
		
		[Dependency]
		private NamesHolderRegistry _namesHolderRegistry;

		private string _nickname;
		private int _unitId;
		
		public override void OnPhotonInstantiate (PhotonMessageInfo info)
		{
			base.OnPhotonInstantiate (info);
			ContainerHolder.Container.BuildUp(this);
			
			Debug.LogWarning("OnPhotonInstantiate carscript");
			
			object[] instantiationData = _photonView.instantiationData;
			_nickname = (string)instantiationData[4];

			
			_unitId = UnitIdUtils.GetUnitId(_photonView.viewID);
			_namesHolderRegistry.RegisterUnit(_unitId, _nickname);
			
		}
		
		void OnDestroy()
		{
			// The registry is null if OnPhotonInstantiate never built this object up; in that case
			// nothing was registered.
			if(_namesHolderRegistry != null)
			{
				_namesHolderRegistry.UnregisterUnit(_unitId);
			}
		}
	}
}
