/*
 * Animates a water surface strip by moving mesh vertices with values from a one-dimensional
 * heightmap. CheckPrepared builds the strip once: one row of meshVW quads spanning -lateral to
 * +lateral and meshHeight tall. Each frame, All samples the heightmap from an offset set by disp
 * and moves both vertex rows by the same amount. GetHeightAt samples the same curve at a single x
 * position. In play mode the shared HeightmapProcessorFX instance supplies the data, and in the
 * editor the assigned one does.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

[ExecuteInEditMode]
public class WaterHeightmapFX : MonoBehaviour
{
    HeightmapProcessorFX heightmapProcessor
    {
        get
        {
            if (Application.isPlaying)
            {
                return HeightmapProcessorFX.instance;
            }
            else
            {
                return m_heightmapProcessor;
            }
        }
    }
    public HeightmapProcessorFX m_heightmapProcessor;
    public float disp;
    public float uScale = 0.11f;
    public float vScale = 0.1f;
    private const int meshVH = 1;
    public float up = 1, down = -1, lateral = 3.8f, meshHeight = 3;
    public int meshVW = 30;
    public MeshFilter filter;

    /// <summary>
    /// Built once by CheckPrepared, which skips all work while newMesh is set.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private Mesh newMesh;

    [HideInInspector]
    [SerializeField]
    private List<Vector3> vertices, originalVertices;
    [HideInInspector]
    [SerializeField]
    private List<Vector2> uvs;
    [HideInInspector]
    [SerializeField]
    private List<int> tris;
    [HideInInspector]
    [SerializeField]
    private int xIncr, yIncr;

    void Start()
    {
        if (Application.isPlaying)
        {
            CheckPrepared();
        }
        All();
    }

    public void CheckPrepared()
    {
        if (newMesh == null)
        {
            int verticalCount = 2 * (meshVW + 1);
            vertices = new List<Vector3>(verticalCount + 3);
            originalVertices = new List<Vector3>(verticalCount + 3);
            uvs = new List<Vector2>(verticalCount + 3);
            tris = new List<int>((verticalCount * 3) + 3);
            newMesh = new Mesh();

            // Maps the strip's top and bottom world heights onto 0..1 between up and down,
            // clamped, and these become the v coordinates of the two rows. Example: y 0, height 3,
            // up 1 and down -1 give 0 for the top and 1 for the bottom.
            float up = this.transform.position.y + (meshHeight * 0.5f);
            up = Mathf.InverseLerp(this.up, this.down, up);
            float down = this.transform.position.y + (meshHeight * -0.5f);
            down = Mathf.InverseLerp(this.up, this.down, down);

            // This is the pixel step between neighbouring columns. Example: a width of 256 with 30
            // columns gives floor((8.53 + 1) * 0.11) = 1.
            xIncr = Mathf.FloorToInt((((float)heightmapProcessor.width / (float)meshVW) + 1) * uScale);
            yIncr = Mathf.FloorToInt(heightmapProcessor.width * (down - up) / (float)meshVH + 1);

            for (int cz = 0; cz < meshVH + 1; cz++)
            {
                for (int cx = 0; cx < meshVW + 1; cx++)
                {
                    // x runs from -lateral to +lateral in meshVW equal steps, and the second
                    // coordinate runs from +meshHeight/2 down to -meshHeight/2.
                    float x = ((lateral * 2f) / meshVW) * cx - lateral;
                    float z = (meshHeight / meshVH) * -cz + meshHeight * 0.5f;
                    vertices.Add(new Vector3(x, z, 0));
                    originalVertices.Add(new Vector3(x, z, 0));
                    uvs.Add(new Vector2((float)cx / meshVW, Mathf.Lerp(up, down, cz / (float)meshVH)));
                }
            }

            // Vertices are row-major with meshVW + 1 per row, and each quad adds two triangles
            // that share its top-right and bottom-left corners.
            for (int cz = 0; cz < meshVH; cz++)
            {
                for (int cx = 0; cx < meshVW; cx++)
                {
                    tris.Add(cx + (cz * (meshVW + 1)));
                    tris.Add(cx + 1 + (cz * (meshVW + 1)));
                    tris.Add(cx + ((cz + 1) * (meshVW + 1)));

                    tris.Add(cx + 1 + (cz * (meshVW + 1)));
                    tris.Add(cx + ((cz + 1) * (meshVW + 1)));
                    tris.Add(cx + 1 + ((cz + 1) * (meshVW + 1)));
                }
            }
            newMesh.SetVertices(vertices);
            newMesh.SetUVs(0, uvs);
            newMesh.SetTriangles(tris, 0);
            filter.mesh = newMesh;
        }
    }

    public float GetHeightAt(float _xPos)
    {
        // Clamps _xPos into 0..1 across the strip, adds disp, scales by uScale and wraps the
        // result with % 1.
        float x = Mathf.InverseLerp(-lateral, lateral, _xPos);
        Vector2 uv = new Vector2(((x + disp) * uScale) % 1, uvs[0].y);

        int xPixel = Mathf.FloorToInt(uv.x * heightmapProcessor.width);
        float subPixel = uv.x * heightmapProcessor.width - xPixel;
        int x1 = xPixel;
        int x2 = xPixel + 1;

        // An index that steps past the end wraps back by one subtraction of the width.
        if (x1 >= heightmapProcessor.width)
        {
            x1 -= heightmapProcessor.width;
        }
        if (x2 >= heightmapProcessor.width)
        {
            x2 -= heightmapProcessor.width;
        }

        float val1 = heightmapProcessor.GetSimple(x1);
        float val2 = heightmapProcessor.GetSimple(x2);

        // Blends linearly between the two neighbouring samples by the fractional pixel position.
        float val = Mathf.Lerp(val1, val2, subPixel);
        return val * vScale;
    }

    public void All()
    {
        CheckPrepared();
        // The starting pixel comes from the fractional part of disp * uScale; every column then
        // uses the same subPixel blend and advances by xIncr pixels.
        Vector2 uv = new Vector2((disp * uScale) % 1, uvs[0].y);
        int xPixel = Mathf.FloorToInt(uv.x * heightmapProcessor.width);
        float subPixel = uv.x * heightmapProcessor.width - xPixel;
        int x1 = xPixel;
        int x2 = xPixel + 1;
        for (int cz = 0; cz < 2; cz++)
        {
            for (int cx = 0; cx < meshVW + 1; cx++)
            {
                if (x1 >= heightmapProcessor.width)
                {
                    x1 -= heightmapProcessor.width;
                }
                if (x2 >= heightmapProcessor.width)
                {
                    x2 -= heightmapProcessor.width;
                }

                float val1 = heightmapProcessor.GetSimple(x1);
                float val2 = heightmapProcessor.GetSimple(x2);

                float val = Mathf.Lerp(val1, val2, subPixel);
                Vector3 original = originalVertices[cz * (meshVW + 1) + cx];
                original.y += val * vScale;
                vertices[cz * (meshVW + 1) + cx] = original;
                x1 += xIncr;
                x2 += xIncr;
            }
            // The second row restarts from the same pixel, so both rows are displaced equally and
            // the strip keeps its height.
            x1 = xPixel;
            x2 = xPixel + 1;
        }
        newMesh.SetVertices(vertices);
    }

    /// <summary>
    /// Runs only in play mode; in the editor the surface is updated when Start runs.
    /// </summary>
    void Update()
    {
        if (Application.isPlaying)
        {
            All();
        }
    }
}
