/*
 * Reuses Collider2D result buffers for Physics2D overlap queries. The check methods take a pooled
 * array, fill it and return the hit count along with it, and callers hand it back to Return, which
 * clears every slot before requeueing.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ColliderArrayPool
{
  static Queue<Collider2D[]> pool = new Queue<Collider2D[]>();
  const int DefaultArraySize = 20;

  public static Collider2D[] Get() {
    if (pool.Count > 0) {
      return pool.Dequeue();
    } else {
      return new Collider2D[DefaultArraySize];
    }
  }

  public static void Return(Collider2D[] array) {
    for(int i = 0; i < array.Length; i++) {
      array[i] = null;
    }
    pool.Enqueue(array);
  }

  /// <summary>
  /// Only the first count entries are valid, and new arrays hold 20, so hits beyond that are not
  /// reported.
  /// </summary>
  public static (int, Collider2D[]) CheckCollisionsCircle(Vector2 position, float radius, ContactFilter2D contactFilter) {
    Collider2D[] colliders = ColliderArrayPool.Get();
    return (Physics2D.OverlapCircle(position, radius, contactFilter, colliders), colliders);
  }

  public static (int, Collider2D[]) CheckCollisionsArea(Vector2 positionA, Vector2 positionB, ContactFilter2D contactFilter) {
    Collider2D[] colliders = ColliderArrayPool.Get();
    return (Physics2D.OverlapArea(positionA, positionB, contactFilter, colliders), colliders);
  }
}
