/*
 * Turns each selected face into a separate solid. A reference plane is built along every edge of
 * the face, a copy of the face is sewn, extended by ExtendBy and thickened by ThickenBy into an
 * unmerged body, and that body is split by the planes. Of the split pieces named after the thicken
 * feature, the largest by volume is kept and the rest go to PostSplitBody with ConsumeCut set.
 * RunSurfaceToBody drives this face by face and lets the user skip failing faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SW_API;

namespace galtaNo.SurfaceToBody
{
  class SurfaceToBodyModel
  {
    private ModelDocument ActiveSwDoc;
    private List<Face> SelectedFaces = new List<Face>();
    /// <summary>
    /// These initial values are always replaced by the constructor, the only one.
    /// </summary>
    private double ExtendBy = 0.01;
    private double ThickenBy = 0.005;
    private Options.ThickenThicknessType ThickenType = Options.ThickenThicknessType.DoubleSided;

    internal SurfaceToBodyModel(ModelDocument swDoc,double extendBy,double thickenBy,
      Options.ThickenThicknessType thickenType,List<Face> faces)
    {
      this.ActiveSwDoc = swDoc;
      this.SelectedFaces = faces;
      this.ExtendBy = extendBy;
      this.ThickenBy = thickenBy;
      this.ThickenType = thickenType;
    }

    /// <summary>
    /// A failure on one face asks whether to continue. No selects that face, shows the exception
    /// message and stops, leaving later faces untouched. Yes records the face, and at the end all
    /// recorded faces are selected together.
    /// </summary>
    internal void RunSurfaceToBody()
    {
      var errorFaces = new List<Face>();
      foreach (var selectedFace in SelectedFaces)
      {
        try
        {
          this.SurfaceToBody(selectedFace);
        }
        catch (Exception ex)
        {
          var result = MessageBox.Show("An error occured! Continue to next face?", "seldeTor Tools - Error", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
          if(result.Equals(DialogResult.No))
          {
            selectedFace.AsEntity().Select(false, this.ActiveSwDoc.SelectionManager.CreateSelectData());
            MessageBox.Show("Error message: " + ex.Message);
            return;
          }
          else
            errorFaces.Add(selectedFace);
        }
      }
      if (errorFaces.Count == 0)
        MessageBox.Show("Process completed successfully.");
      else
      {
        MessageBox.Show("Process completed with errors. See selected faces");
        // ToArray forces the lazy Select to run; without it no face would be selected.
        errorFaces.Select(f => f.AsEntity().Select(true, this.ActiveSwDoc.SelectionManager.CreateSelectData())).ToArray();
      }
    }

    private void SurfaceToBody(Face face)
    {
      List<RefPlane> RefPlanes = new List<RefPlane>();
      var edges = face.GetEdges();
      foreach (var edge in edges)
      {
        // f2 is null for an edge with only one adjacent face, and the plane angle then stays π/2.
        var adjFaces = edge.GetTwoAdjecentFaces();
        var f1 = adjFaces[0];
        var v1 = f1.Normal;
        var f2 = adjFaces[1];
        var v2 = f2?.Normal;
        var angle = Math.PI / 2;
        if (f2 != null)
          angle = SystemEx.Vector3.Angle(v1, v2) / 2 + Math.PI / 2;
        var planeFeature = this.ActiveSwDoc.FeatureManager.InsertRefPlane(face, edge, angle, false);
        if (f2 != null)
        {
          // The plane is kept when its normal makes the same angle, to four decimals, with the
          // first face's normal as with the reversed second normal. Otherwise it is deleted and
          // inserted again with the last argument true.
          double a1 = Math.Round(SystemEx.Vector3.Angle(v1, planeFeature.Normal), 4);
          double a2 = Math.Round(SystemEx.Vector3.Angle(v2.Negate, planeFeature.Normal), 4);
          if (a1 != a2)
          {
            planeFeature.Select(false);
            var isDeleted = this.ActiveSwDoc.DeleteSelection(true);
            if (isDeleted)
              planeFeature = this.ActiveSwDoc.FeatureManager.InsertRefPlane(face, edge, angle, true);
            else
              MessageBox.Show(string.Format("Could not flip reference plane {0}", planeFeature.Name));
          }
        }
        RefPlanes.Add(planeFeature);
      }
      var SewRefSurfaceFeature = this.ActiveSwDoc.FeatureManager.InsertSewRefSurface(face, new Options.SewRefSurfaceOptions());
      var SewRefSurface = SewRefSurfaceFeature.GetFirstFace();

      Options.ExtendSurfaceOptions extendSurfaceOptions = new Options.ExtendSurfaceOptions
      {
        Distance = this.ExtendBy
      };
      var SewEntendFeature = this.ActiveSwDoc.FeatureManager.InsertExtendSurface(SewRefSurface, extendSurfaceOptions);

      Options.FeatureBossThickenOptions thickenOptions = new Options.FeatureBossThickenOptions
      {
        Thickness = this.ThickenBy,
        Direction = this.ThickenType,
        Merge = false
      };
      var thickenFeat = this.ActiveSwDoc.FeatureManager.FeatureBossThicken(SewEntendFeature, thickenOptions);

      // Only pieces whose name equals the thicken feature's name are considered. The largest by
      // volume is kept, and the others are passed on with Origins and SavePaths arrays of matching
      // length holding default entries.
      var bodies = this.ActiveSwDoc.FeatureManager.PreSplitBody(RefPlanes.Select(crp => crp.AsEntity()));
      Body largestBody = null;
      var thickenBodies = new List<Body>();
      foreach (var body in bodies)
      {
       
        if (body.Name.Equals(thickenFeat.Name))
        {
          thickenBodies.Add(body);
          if (largestBody != null)
          {
            if (body.GetMassProperties().Volume > largestBody.GetMassProperties().Volume)
              largestBody = body;
          }
          else
            largestBody = body;
        }
      }
      var smallerBodies = thickenBodies.Where(b => b != largestBody).ToArray();

      var postSplitBodyOptions = new Options.PostSplitBodyOptions
      {
        BodiesToMark = smallerBodies,
        Origins = new SW_API.Vertex[smallerBodies.Length],
        SavePaths = new string[smallerBodies.Length],
        ConsumeCut = true
      };
      this.ActiveSwDoc.FeatureManager.PostSplitBody(postSplitBodyOptions);


    }
  }
}
