/*
 * Exports selected cameras of the active document to an XML file and imports them back, using the
 * form given at construction for the camera checklist and progress messages. FromDocToXml maps
 * each checked camera name to a CameraSerializable and writes the list with XmlSerializer.
 * FromXmlToDoc reads such a list and applies each entry to the camera with the same name, creating
 * the camera when none exists and asking before it overwrites one. Both methods act on whichever
 * document is active when they are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using SW_API;
using SW_API.Addin;

namespace galtaNo.XmlCamera
{
    class XmlCameraModel
    {
        SwAddin UserAddin;
        XmlCameraForm XmlCameraForm;

        internal XmlCameraModel(SwAddin userAddin, XmlCameraForm form)
        {
            this.UserAddin = userAddin;
            this.XmlCameraForm = form;
        }

        internal void FromDocToXml(string filePath)
        {
            List<CameraSerializable> CameraSerializables = new List<CameraSerializable>();
            ModelDocument modelDoc = UserAddin.SWInstance.GetActiveDocument();

            // Only checked entries are exported; with none checked, the user is told and no file
            // is written.
            string[] camNames = XmlCameraForm.cameraNamesClb.CheckedItems.OfType<string>().ToArray();
            if (camNames.Count() == 0)
            {
                MessageBox.Show("Please select one or more camera.");
                return;
            }

            for (var i = 0; i < camNames.Length; i++)
            {
                Camera cam = modelDoc.GetCameraByName(camNames[i]);
                CameraSerializable cs = new CameraSerializable();
                cs.PopulateFromCamera(cam);
                CameraSerializables.Add(cs);
                XmlCameraForm.AddProgressText(string.Format("{0} camera data retrieved.", cam.Name));
            }

            XmlCameraForm.AddProgressText("Writing xml...");
            XmlSerializer xmlSerial = new XmlSerializer(typeof(List<CameraSerializable>));
            // StreamWriter creates the file at filePath or overwrites it if it exists.
            using (StreamWriter streamWriter = new StreamWriter(filePath))
            using (XmlWriter xmlWriter = XmlWriter.Create(streamWriter))
            {
                xmlSerial.Serialize(xmlWriter, CameraSerializables);
            }
        }

        internal void FromXmlToDoc(string filePath)
        {
            ModelDocument modelDoc = UserAddin.SWInstance.GetActiveDocument();
            List<CameraSerializable> CameraSerializables = new List<CameraSerializable>();
            XmlSerializer xmlSerial = new XmlSerializer(typeof(List<CameraSerializable>));
            using (StreamReader streamReader = new StreamReader(filePath))
            using (XmlReader xmlReader = XmlReader.Create(streamReader))
            {
                CameraSerializables = xmlSerial.Deserialize(xmlReader) as List<CameraSerializable>;
            }

            foreach (CameraSerializable cs in CameraSerializables)
            {
                Camera cam = modelDoc.GetCameraByName(cs.Name);
                // An existing camera is updated only after a Yes answer; No skips that entry and
                // moves on to the next.
                if (cam != null)
                {
                    if (!MessageBox.Show(string.Format("{0} camera already exists. Overwrite properties?", cs.Name),
                        "SELDETOR Tools", MessageBoxButtons.YesNo).Equals(DialogResult.Yes))
                        continue;
                }
                else
                    cam = modelDoc.InsertCamera();

                // Properties are applied through PopulateToCameraPMP first and then
                // PopulateToCamera, and DoEvents between the calls lets the application process
                // pending window messages.
                cs.PopulateToCameraPMP(ref cam);
                Application.DoEvents();
                cs.PopulateToCamera(ref cam);
                Application.DoEvents();
                cs.PopulateToCamera(ref cam);
            }
        }
    }
}
