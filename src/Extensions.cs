using System.Collections.Generic;
using UnityEngine;

public static class Extensions {

    /// <summary>
    /// The normalized direction from target toward this transform.
    /// </summary>
    public static Vector2 GetDirection2D(this Transform transform, Vector3 target) {
        return ((Vector2)(transform.position - target)).normalized;
    }

    /// <summary>
    /// GetDirection2D snapped to the four axes, or with diagonal to the eight directions, so each
    /// component is -1, 0 or 1.
    /// </summary>
    public static Vector2 GetSnappedDirection2D(this Transform transform, Vector3 target, bool diagonal = false) {
        Vector2 dir = transform.GetDirection2D(target);
        if (dir == Vector2.zero) return dir;

        float step = diagonal ? 45 : 90;
        float angle = Mathf.Round(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg / step) * step * Mathf.Deg2Rad;
        return new Vector2(Mathf.Round(Mathf.Cos(angle)), Mathf.Round(Mathf.Sin(angle)));
    }

    public static Vector3 GetPosition(this Component component) {
        return component.transform.position;
    }

    public static void ShuffleList<T>(this List<T> list) {
        for (int i = list.Count - 1; i > 0; i--) {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// The item offset places from the end: 0 is the last one.
    /// </summary>
    public static T LastItem<T>(this List<T> list, int offset) {
        return list[list.Count - 1 - offset];
    }

    public static List<T> FindComponentsWithTag<T>(string tag) {
        List<T> components = new List<T>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag)) {
            components.Add(go.GetComponent<T>());
        }
        return components;
    }

    /// <summary>
    /// Turns about z so that the right axis points at target, plus offset degrees.
    /// </summary>
    public static void LookAt2D(this Transform transform, Vector3 target, float offset) {
        Vector2 dir = target - transform.position;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + offset);
    }

    /// <summary>
    /// LookAt2D snapped to 45 degrees, so eulerAngles.z reads back exactly 0, 45, ... 315.
    /// </summary>
    public static void LookAt2DSnapped(this Transform transform, Vector2 target) {
        Vector2 dir = target - (Vector2)transform.position;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Round(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg / 45) * 45);
    }

    /// <summary>
    /// A new sprite of the same shape with every visible pixel white, for the hit flash.
    /// </summary>
    public static Sprite CreateHitSprite(this Sprite sprite, Vector2 pivot, float pixelsPerUnit) {
        Color[] pixels = sprite.texture.GetPixels();
        for (int i = 0; i < pixels.Length; i++) {
            if (pixels[i].a > 0) pixels[i] = Color.white;
        }

        Texture2D texture = new Texture2D(sprite.texture.width, sprite.texture.height);
        texture.SetPixels(pixels);
        texture.Apply();
        return Sprite.Create(texture, sprite.rect, pivot, pixelsPerUnit);
    }
}
