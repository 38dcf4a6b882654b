/*
 * Squashes the object's x and z scale when it is damaged, leaving y at 1. Damage times 0.01 sets
 * the tween's end value, so 50 damage tweens from 1 to -0.5 with punch easing.
 */
using UnityEngine;

public class ObjectDamageEffect : MonoBehaviour {

    public void Damaged(Prinelix.IBase sender, Prinelix.IBaseActionEventData data) {
        PlayDamageAnimation(data.Value);
    }

    public void PlayDamageAnimation(float damage) {
        var size = damage * 0.01f;
        var tween = LeanTween.value(gameObject, DamageAnimation, 1f, -size, 0.5f);
        tween.setEase(LeanTweenType.punch);
    }

    void DamageAnimation(float val) {
        transform.localScale = new Vector3(val, 1, val);
    }
}
