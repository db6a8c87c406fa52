// The typed commands of the start: click, hover, key, pad, wait, show, save and quit. A click moves the
// mouse to the named object's point on the screen, presses for one frame and releases on the next,
// so that it goes through the game's own raycast observers.
using System;
using System.Linq;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

namespace Host
{
    public static class Commands
    {
        /// <summary>Runs one command line; false when the program should stop.</summary>
        public static bool Run(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "click":
                    if (Point(arg))
                    {
                        Input.PressMouse(0);
                        Engine.Frame();
                        Input.ReleaseMouse(0);
                        Engine.Frame();
                    }
                    break;
                case "hover":
                    if (Point(arg))
                        Engine.Frame();
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(arg, true));
                    Engine.Frame();
                    break;
                case "wait":
                    Engine.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "pad":
                    Pad(arg);
                    break;
                case "show":
                    Show();
                    break;
                case "save":
                    foreach (var pair in MSaver.values.OrderBy(p => p.Key, StringComparer.Ordinal))
                        Console.WriteLine($"{pair.Key}={pair.Value}");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine($"unknown command: {words[0]}");
                    break;
            }
            return !Engine.QuitRequested;
        }

        /// <summary>Moves the mouse onto a point of the named active object that a camera's ray from the
        /// screen reaches first; false when there is none.</summary>
        public static bool Point(string name)
        {
            var target = Object.FindObjectsByType<Collider>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
                .FirstOrDefault(c => c.name == name && c.enabled);
            if (target == null)
            {
                Console.WriteLine($"no active object named {name}");
                return false;
            }
            Vector3 before = Input.mousePosition;
            var box = target as BoxCollider;
            Vector3 centre = box != null ? box.center : Vector3.zero, size = box != null ? box.size : Vector3.one;
            var cameras = Camera.allCameras.OrderBy(c => c.gameObject.layer == LayerMask.NameToLayer("UI") ? 0 : 1).ToList();
            var offsets = Enumerable.Range(0, 49).Select(i => new Vector3((i % 7 - 3) / 7f, (i / 7 - 3) / 7f, 0)).OrderBy(o => o.magnitude);
            foreach (var cam in cameras)
                foreach (var offset in offsets)
                {
                    var local = centre + Vector3.Scale(size, offset);
                    Vector3 screen = cam.WorldToScreenPoint(target.transform.TransformPoint(local));
                    Input.mousePosition = new Vector3(screen.x, screen.y, 0);
                    bool onScreen = screen.z > 0 && screen.x >= 0 && screen.x < Screen.width && screen.y >= 0 && screen.y < Screen.height;
                    if (onScreen && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000f, ~0) && hit.collider == target)
                        return true;
                }
            Input.mousePosition = before;
            Console.WriteLine($"no ray from the screen reaches {name}");
            return false;
        }

        /// <summary>Connects a gamepad on first use. A stick direction (left, right, up, down) is held
        /// for a frame, or S seconds, then let go; a button (east, south, west, north) is pressed for
        /// a frame.</summary>
        static void Pad(string arg)
        {
            var gamepad = Gamepad.current ??= new Gamepad();
            string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Vector2? direction = words[0] switch
            {
                "left" => Vector2.left, "right" => Vector2.right, "up" => Vector2.up, "down" => Vector2.down, _ => null,
            };
            if (direction is Vector2 tilt)
            {
                gamepad.leftStick.Set(tilt);
                Engine.Frame();
                Engine.RunSeconds(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 0);
                gamepad.leftStick.Set(Vector2.zero);
            }
            else
            {
                var button = words[0] switch
                {
                    "east" => gamepad.buttonEast, "south" => gamepad.buttonSouth, "west" => gamepad.buttonWest, _ => gamepad.buttonNorth,
                };
                button.Press();
            }
            Engine.Frame();
        }

        static void Show()
        {
            Console.WriteLine($"scene {Engine.ActiveScene}");
            foreach (var text in Object.FindObjectsByType<TMP_Text>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
                if (text.text.Length > 0 && text.GetComponentsInParent<CanvasGroup>().All(g => g.alpha > 0))
                    Console.WriteLine($"  {text.name}: {text.GetParsedText()}");
        }
    }
}
