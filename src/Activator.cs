/*
 * Toggles an on/off state and forwards each toggle to every listed Activatable, with an on or off
 * sound and an optional Activate trigger. Objects named as pressure plates toggle themselves
 * through 2D trigger stay and exit events.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider2D))]
public class Activator : MonoBehaviour {

    // A script for objects that can activate scripts.
    // Currently we only have pressurePlates that can be interacted with by the player or by enemies

    public List<Activatable> toActivate = new List<Activatable>();

    public AudioClip onSound;
    public AudioClip offSound;

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public AudioManager audioManager;

    public bool isOn = false;


    void Start() {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        // If no separate off sound is set, the on sound is used for both states.
        if (offSound == null) offSound = onSound;

        if (toActivate.Count > 0 && toActivate[0] != null) {
            // When the first target is this same object, as with a self-activated Activatable, no
            // animator is taken. The target already sets its own Activate trigger, so this avoids
            // firing it twice.
            if (toActivate[0].transform != transform) anim = GetComponent<Animator>();

            if (transform.tag != "Activator") transform.tag = "Activator";
        }
    }

    void Update() {

    }

    public void Activate() {
        isOn = !isOn;
        audioManager.QueueSound((isOn) ? onSound : offSound);
        for (int i = 0; i < toActivate.Count; i++) {
            toActivate[i].AttemptActivate();
        }

        if (anim != null) {
            anim.SetTrigger("Activate");
        }
    }

    void OnTriggerStay2D(Collider2D collision) {
        if (transform.name.Contains("Pressure Plate")) {
            // The stay event fires every physics step. The !isOn guard turns the plate on only
            // once, and only Boss, Enemy or Pushable colliders do it here.
            if (!isOn && collision.CompareTag("Boss") || !isOn && collision.CompareTag("Enemy") || !isOn && collision.CompareTag("Pushable")) {
                print("ACTIVATING: " + transform.name + " in: " + transform.root.name);
                Activate();
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision) {
        if (transform.name.Contains("Pressure Plate")) {
            // The exit check also accepts Player. Any of these leaving while the plate is on
            // toggles it back off.
            if (isOn && collision.CompareTag("Player") || isOn && collision.CompareTag("Enemy") || isOn && collision.CompareTag("Boss") || isOn && collision.CompareTag("Pushable") ) {
                print("UNACTIVATING: " + transform.name + " in: " + transform.root.name);
                Activate();
            }
        }
    }
}
