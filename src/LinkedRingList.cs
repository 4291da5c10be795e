/*
 * Treats a linked list of SlideObject nodes as a ring, so stepping past either end wraps to the
 * other end.
 */
using System.Collections.Generic;

public class LinkedRingList<T> : LinkedList<SlideObject>
{
    public LinkedListNode<SlideObject> NextOrFirst(LinkedListNode<SlideObject> current)
    {
        // Wrapping reads current.List, so the node must still belong to a list.
        if (current.Next == null)
        {
            return current.List.First;
        }
        else
        {
            return current.Next;
        }
    }

    public LinkedListNode<SlideObject> PreviousOrLast(LinkedListNode<SlideObject> current)
    {
        if (current.Previous == null)
        {
            return current.List.Last;
        }
        else
        {
            return current.Previous;
        }
    }
}
