using Unity.Netcode;
using UnityEngine;

public class Animatorcontrol : NetworkBehaviour
{
    private static readonly int Velocity = Animator.StringToHash("Velocity");
    private Animator _animator;

    private Vector3 oldPosition;

    private float T;

    private float _velocity;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        T = Time.time;
        _animator = GetComponent<Animator>();

        oldPosition = transform.position;
    }

    void FixedUpdate()
    {
        // The speed is measured over windows of just over one second, so the animator value lags
        // real movement by up to that long. Elapsed is always above 1 here, so the division never
        // hits zero.
        if (Time.time - T > 1)
        {
            float elapsed = Time.time - T;
            T = Time.time;
            _velocity = Vector3.Distance(oldPosition, transform.position) / elapsed;
            oldPosition = transform.position;

            // The speed is scaled before it goes to the animator, e.g. 4.25 units per second gives
            // 0.5.
            var normalizedValue = _velocity / 8.5f;

            _animator.SetFloat(Velocity, normalizedValue);
        }
    }


    // Update is called once per frame
    void Update()
    {
    }
}
