/*
 * Relays Unity 2D trigger callbacks from any GameObject carrying this component to three static
 * events, so listeners subscribe once on the type rather than on each instance. Because the
 * delegate fields are static, every CheckCollider in the scene raises the same handlers. A handler
 * receives only the other collider, not which instance reported it. Subscribing and unsubscribing
 * use a lock-free compare-and-swap loop, while raising happens in Unity's physics callbacks.
 */
using UnityEngine;

public class CheckCollider : MonoBehaviour
{

    public delegate void NotifyOnTriggerEnter(Collider2D other);
    public delegate void NotifyOnTriggerExit(Collider2D other);
    public delegate void NotifyOnTriggerStay(Collider2D other);
    /// <summary>
    /// Backing multicast delegates shared by all instances; each stays null while nothing is
    /// subscribed, which is why every callback checks before invoking.
    /// </summary>
    static NotifyOnTriggerEnter onNotifyTriggerEnter;
    static NotifyOnTriggerExit onNotifyTriggerExit;
    static NotifyOnTriggerStay onNotifyTriggerStay;

    /// <summary>
    /// Retries until no other thread replaced the field between the read and the swap.
    /// CompareExchange writes newHandler only if the field still equals preHandler and returns the
    /// value it found, so a mismatch means the combine is redone on the fresh list.
    /// </summary>
    public static event NotifyOnTriggerEnter OnNotifyTriggerEnter {
        add
        {
            NotifyOnTriggerEnter preHandler;
            NotifyOnTriggerEnter curHandler;
            do
            {
                preHandler = onNotifyTriggerEnter;
                NotifyOnTriggerEnter newHandler = (NotifyOnTriggerEnter)System.Delegate.Combine(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerEnter, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
        remove
        {
            NotifyOnTriggerEnter preHandler;
            NotifyOnTriggerEnter curHandler;
            do
            {
                preHandler = onNotifyTriggerEnter;
                // Delegate.Remove drops the last matching occurrence of value; removing a handler
                // that was never added leaves the list unchanged, and removing the only one yields
                // null.
                NotifyOnTriggerEnter newHandler = (NotifyOnTriggerEnter)System.Delegate.Remove(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerEnter, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
    }

    /// <summary>
    /// Same compare-and-swap accessors as the enter event, applied to the exit delegate.
    /// </summary>
    public static event NotifyOnTriggerExit OnNotifyTriggerExit
    {
        add
        {
            NotifyOnTriggerExit preHandler;
            NotifyOnTriggerExit curHandler;
            do
            {
                preHandler = onNotifyTriggerExit;
                NotifyOnTriggerExit newHandler = (NotifyOnTriggerExit)System.Delegate.Combine(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerExit, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
        remove
        {
            NotifyOnTriggerExit preHandler;
            NotifyOnTriggerExit curHandler;
            do
            {
                preHandler = onNotifyTriggerExit;
                NotifyOnTriggerExit newHandler = (NotifyOnTriggerExit)System.Delegate.Remove(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerExit, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
    }

    /// <summary>
    /// Stay handlers run on every physics step while the overlap lasts, so they fire far more often
    /// than enter or exit handlers.
    /// </summary>
    public static event NotifyOnTriggerStay OnNotifyTriggerStay
    {
        add
        {
            NotifyOnTriggerStay preHandler;
            NotifyOnTriggerStay curHandler;
            do
            {
                preHandler = onNotifyTriggerStay;
                NotifyOnTriggerStay newHandler = (NotifyOnTriggerStay)System.Delegate.Combine(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerStay, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
        remove
        {
            NotifyOnTriggerStay preHandler;
            NotifyOnTriggerStay curHandler;
            do
            {
                preHandler = onNotifyTriggerStay;
                NotifyOnTriggerStay newHandler = (NotifyOnTriggerStay)System.Delegate.Remove(preHandler, value);
                curHandler = System.Threading.Interlocked.CompareExchange(ref onNotifyTriggerStay, newHandler, preHandler);
            }
            while (curHandler != preHandler);
        }
    }

    /// <summary>
    /// Unity calls this only when one of the two colliders is a trigger and one of the objects has
    /// a Rigidbody2D.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {
        if (onNotifyTriggerEnter != null)
        {
            onNotifyTriggerEnter(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (onNotifyTriggerExit != null)
        {
            onNotifyTriggerExit(other);
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (onNotifyTriggerStay != null)
        {
            onNotifyTriggerStay(other);
        }
    }
}
