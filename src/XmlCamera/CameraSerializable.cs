using SW_API;
using SystemEx;

namespace galtaNo.XmlCamera
{
    /// <summary>
    /// The values of one camera, as written to and read from the XML file.
    /// </summary>
    public class CameraSerializable
    {
        public string Name { get; set; }
        public bool Perspective { get; set; }
        public double FieldOfView { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Target { get; set; }
        public Vector3 Up { get; set; }

        public void PopulateFromCamera(Camera camera)
        {
            Name = camera.Name;
            Perspective = camera.Perspective;
            FieldOfView = camera.FieldOfView;
            Position = camera.Position;
            Target = camera.Target;
            Up = camera.Up;
        }

        /// <summary>
        /// Sets what the camera's property page holds: name, perspective and field of view.
        /// </summary>
        public void PopulateToCameraPMP(ref Camera camera)
        {
            camera.Name = Name;
            camera.Perspective = Perspective;
            camera.FieldOfView = FieldOfView;
        }

        /// <summary>
        /// Sets the camera's placement: position, target and up direction.
        /// </summary>
        public void PopulateToCamera(ref Camera camera)
        {
            camera.Position = Position;
            camera.Target = Target;
            camera.Up = Up;
        }
    }
}
