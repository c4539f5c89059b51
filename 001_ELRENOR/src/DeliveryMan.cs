/*
 * Drives a single reused character that carries a delivery's parcel to the delivery's owner. Spawn
 * keeps the current instance and the prefab it came from in static fields: a different prefab
 * instantiates a new character, while the same prefab reactivates the existing one at the owner's
 * spawn point. StartDelivery puts the parcel in the character's hand, starts the move state and
 * queues a wait-for-click step. OnActionFinished enters queued states in order and deactivates the
 * character once the queue is empty. OnEnable builds a fresh state machine and an empty queue each
 * time the object is enabled.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using ELRENOR;
using UnityEngine.AI;
using System.Collections.Generic;
using ELRENOR.Core;
using Prime31.StateKit;

[CharacterWizard("Character_", "DeliveryMan")]
public class DeliveryMan : CharacterBehaviour
{
    GameObject _parcel;
    GameObject Parcel
    {
        get => _parcel;
        // The old parcel is hidden only while its root is still the right hand or this character's
        // root, so a parcel that has been reparented elsewhere stays visible. The new parcel is
        // parented to the right hand, or to this transform when there is no hand, with its local
        // offset kept.
        set
        {
            if (_parcel)
            {
                var rt = _parcel.transform.root;

                if (rt == Character.rightHand  || rt == transform.root)
                    _parcel.SetActive(false);
            }
            _parcel = value;

            if (_parcel)
            {
                _parcel.SetActive(true);
                _parcel.transform.SetParent(Character.rightHand ? Character.rightHand : transform, false);
            }
        }
    }

	static DeliveryMan lastPrefabUsed;
	static DeliveryMan currentDeliveryMan;
    void StartDelivery(Delivery delivery)
	{
        Parcel = delivery.instanciedObject;

		// The move state starts now; the queued wait-for-click state is entered only when
		// OnActionFinished runs after the move.
		_machine.changeState(new MoveToParam(delivery.owner.DeliveryPosition));
		EnqueueStateParam(new DeliveryStates.WaitForClickParam(delivery));
	}

    public override IEnumerator Init()
    {
		yield break;
    }

	public static DeliveryMan Spawn(Delivery delivery, Transform parent) {
		// Prefabs are compared by reference. After OnDestroy clears both statics, the next call
		// instantiates again.
		if (lastPrefabUsed != delivery.deliveryManPrefab) {
			lastPrefabUsed = delivery.deliveryManPrefab;
			currentDeliveryMan = Instantiate(lastPrefabUsed.gameObject, delivery.owner.SpawnPoint.WorldPosition, Quaternion.identity, parent).GetComponent<DeliveryMan>();
		} else {
			currentDeliveryMan.gameObject.SetActive(true);
			currentDeliveryMan.transform.position = delivery.owner.SpawnPoint.WorldPosition;
		}

		currentDeliveryMan.StartDelivery(delivery);

		return currentDeliveryMan;
	}

    /// <summary>
    /// The statics are cleared only for the tracked instance, so Spawn never reactivates a
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (this == currentDeliveryMan) {
            lastPrefabUsed = null;
            currentDeliveryMan = null;
        }
    }

    public void CancelDelivery()
    {
    }

    protected override void Tick()
    {
        // The machine advances by level delta time and does not advance at all while the cinematic
        // loader reports pause.
        if (!InGameCinematicSceneLoader.Instance.Pause)
            _machine.update(LevelScheduler.floatLevelDeltaTime);
    }

    public override void OnActionFinished()
    {
        if (_stateQueue.Count > 0)
        {
            var state = _stateQueue.Dequeue();
            _machine.changeState(state);
        }
        else
        {
            // Deactivating is what lets Spawn reuse this object later through SetActive(true).
            gameObject.SetActive(false);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        _machine = new SKStateMachine<CharacterBehaviour>(this, null);
        _machine.addState(new DeliveryManMoveToState());
        _machine.addState(new DeliveryStates.WaitForClickState());
        _machine.addState(new DeliveryStates.WaitForHeroState());
        _machine.addState(new DeliveryStates.DoExchangeState());
        _stateQueue = new Queue<BaseParam>();
            
    }
		
}
