/*
 * Switches a character between animation and ragdoll physics. Enabling ragdoll makes every child
 * rigidbody found non-kinematic and turns the Animator off; disabling does the reverse. Start puts
 * the character in animated mode, and Play and Off are inspector-button entry points.
 */
using JetBrains.Annotations;
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RagdollController : MonoBehaviour
{
    private Animator animator;
    private Rigidbody[] ragdollRigidbodies;

    [MMInspectorButton("Play")]
    public bool PlayButton;

    [MMInspectorButton("Off")]
    public bool OffButton;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        ragdollRigidbodies = GetComponentsInChildren<Rigidbody>(false);

        // 最初にオブジェクトを有効化した時はrigidbodyを無効化しておく
        SetRagdoll(false);
    }

    /// <summary>
    /// Starts true so that the first SetRagdoll(false) call from Start is not skipped by the
    /// equality check.
    /// </summary>
    private	bool	rEnabled = true;
    // ragdollの有効無効を切り替える関数
    public void SetRagdoll(bool isEnabled)
    {
        if (rEnabled == isEnabled) {
            return;
        }
        rEnabled = isEnabled;
        // Fills the caches lazily so Play or Off still work if called before Start.
        if (ragdollRigidbodies == null) {
            ragdollRigidbodies = GetComponentsInChildren<Rigidbody>(false);
        }
        if (animator == null) {
            animator = GetComponent<Animator>();
        }

        foreach (var rigidbody in ragdollRigidbodies)
        {
            // キャラ操作用のAnimatorが有効化されている場合はragdollを無効化
            rigidbody.isKinematic = !isEnabled;
            // This is set inside the loop, so with no child rigidbodies the Animator is left
            // unchanged.
            animator.enabled = !isEnabled;
            // ragdollが有効化されている場合はキャラクタ操作用のAnimatorを無効化
        }
    }

    IEnumerator Test()
    {
        // 最初は無効から出発
        SetRagdoll(false);

        // 3秒待ってからragdollを有効化
        yield return new WaitForSeconds(3.0f);

        SetRagdoll(true);
    }
	
	public void	Play()
	{
		SetRagdoll(true);
	}

	public void	Off()
	{
		SetRagdoll(false);
	}
}
