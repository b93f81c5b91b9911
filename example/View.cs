// What the screen shows, printed by the command "show": the scene and its active UI elements, the cursor, what
// OnGUI drew in the last frame, the music and the sounds played since the last show, the dungeon, the bullets and
// effects, and the camera's view: the player's place and facing, and each zombie in front with its distance and
// bearing from the crosshair.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class View
{
    static string Quote(string text) => text == "" ? null : "\"" + text.Replace("\n", "\n      ") + "\"";

    public static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (var g in Engine.objects.Where(g => g.activeInHierarchy))
        {
            var shown = g.GetComponent<TMP_Text>() is { } tmp ? Quote(tmp.text)
                : g.GetComponent<Text>() is { } text ? Quote(text.text)
                : g.GetComponent<TMP_InputField>() is { } input ? $"input \"{input.text}\""
                : g.GetComponent<Slider>() is { } slider ? $"slider {slider.value:0.00}"
                : g.GetComponent<Button>() ? "button" : null;
            if (shown != null) Console.WriteLine($"  {g.name}: {shown}");
        }
        Console.WriteLine($"  cursor {(Cursor.visible ? "visible" : "hidden")}, {Cursor.lockState}");
        foreach (var drawn in GUI.drawn) Console.WriteLine("  gui " + drawn);
        var sources = UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None);
        foreach (var s in sources.Where(s => s.isPlaying && s.clip)) Console.WriteLine($"  music {s.clip.name}, volume {s.volume:0.00}");
        foreach (var sound in sources.SelectMany(s => s.oneShots).GroupBy(p => (p.clip?.name, p.volume)))
            Console.WriteLine($"  sound {sound.Key.name} x{sound.Count()}, volume {sound.Key.volume:0.00}");
        foreach (var s in sources) s.oneShots.Clear();
        if (GameObject.Find("WallParent") is { } walls)
            Console.WriteLine($"  dungeon: {Engine.objects.Count(g => g.GetComponent<MeshCollider>())} floors, {walls.transform.childCount} walls, "
                + $"{Engine.objects.Count(g => g.name is "Barrel" or "Crate" or "Table")} props, nav mesh of {NavMesh.floors.Count} floors");
        var effects = Engine.objects.Where(g => g.name is "Bullet" or "BulletImpact" or "HitParticle" or "BloodEffect" or "BloodEffectSpray").GroupBy(g => g.name);
        if (effects.Any()) Console.WriteLine("  effects: " + string.Join(", ", effects.Select(e => $"{e.Key} x{e.Count()}")));
        CameraView();
    }

    /// <summary>How far the target is from straight ahead, in degrees seen from above: negative left, positive right.</summary>
    public static double Bearing(Transform eye, Vector3 target)
    {
        var to = target - eye.position;
        var bearing = (Math.Atan2(to.x, to.z) - Math.Atan2(eye.forward.x, eye.forward.z)) * 180 / Math.PI;
        return (bearing + 540) % 360 - 180;
    }

    static void CameraView()
    {
        var cam = Camera.allCameras.FirstOrDefault();
        if (!cam) return;
        var pitch = cam.transform.localEulerAngles.x;
        Console.WriteLine($"  player at {cam.transform.root.position}, facing {cam.transform.root.eulerAngles.y:0} deg, pitch {(pitch > 180 ? pitch - 360 : pitch):0} deg");
        foreach (var zombie in GameObject.FindGameObjectsWithTag("Zombie"))
        {
            var to = zombie.transform.position - cam.transform.position;
            var bearing = Bearing(cam.transform, zombie.transform.position);
            if (Math.Abs(bearing) > 90) continue;
            var dead = zombie.GetComponent<Animator>().GetBool(Animator.StringToHash("IsDead")) ? ", dead" : "";
            Console.WriteLine($"  zombie {to.magnitude:0.0} m away, {Math.Abs(bearing):0.0} deg {(bearing < 0 ? "left" : "right")}{dead}");
        }
    }
}
