// Stands in for Unity's 2D physics components: Rigidbody2D, CircleCollider2D, Collision2D and the joints keep the values
// they are given (Collider2D and BoxCollider2D keep none). There is no simulation: nothing moves or collides by itself;
// an impulse or force only changes the stored velocity, and position/rotation are the transform's. Collision and
// trigger messages come only from callers.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] private bool _isKinematic;
        [SerializeField] private float _gravityScale = 1f;
        [SerializeField] private float _mass = 1f;
        [SerializeField] private float _drag;
        private Vector2 _velocity;

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public float gravityScale
        {
            get { return _gravityScale; }
            set { _gravityScale = value; }
        }

        public float mass
        {
            get { return _mass; }
            set { _mass = value; }
        }

        public float drag
        {
            get { return _drag; }
            set { _drag = value; }
        }

        public Vector2 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        // The angle around z in degrees, read from and written to the transform.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 angles = transform.eulerAngles;
                transform.eulerAngles = new Vector3(angles.x, angles.y, value);
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (!_isKinematic)
            {
                _velocity += force / _mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
            }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float _radius = 0.5f;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }
    }

    // Settable, so that a caller can script a collision and send OnCollisionEnter2D itself.
    public class Collision2D
    {
        public GameObject gameObject { get; set; }
    }

    public class Joint2D : Behaviour
    {
        [SerializeField] private Rigidbody2D _connectedBody;
        [SerializeField] private bool _enableCollision;

        public Rigidbody2D connectedBody
        {
            get { return _connectedBody; }
            set { _connectedBody = value; }
        }

        public bool enableCollision
        {
            get { return _enableCollision; }
            set { _enableCollision = value; }
        }
    }

    public class AnchoredJoint2D : Joint2D
    {
        [SerializeField] private Vector2 _anchor;

        public Vector2 anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        [SerializeField] private float _distance = 1f;
        [SerializeField] private float _frequency = 1f;

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public float frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        [SerializeField] private float _distance = 1f;

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
    }
}
