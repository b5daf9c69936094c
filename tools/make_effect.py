#!/usr/bin/env python3
"""Writes Shaders/MainEffect.xnb: the game's post-process effect as MonoGame reads a compiled
effect (an XNB holding the MGFX format, OpenGL flavour). MonoGame's effect compiler cannot run on
this machine, so the few pixel shaders are written here in GLSL.

Techniques: Standard (draws unchanged), Grayscale, Sepia; parameter: float VignetteIntensity.
Each pixel shader takes the vertex colour and texture coordinate that SpriteBatch's own vertex
shader hands on (vFrontColor, vTexCoord0) and samples texture unit 0.

Usage: make_effect.py OUTPUT.xnb
"""
import struct
import sys

HEADER = """#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
"""

TECHNIQUES = [
    ("Standard", "    gl_FragColor = c;\n}\n"),
    ("Grayscale", "    float g = dot(c.rgb, vec3(0.299, 0.587, 0.114));\n"
                  "    gl_FragColor = vec4(g, g, g, c.a);\n}\n"),
    ("Sepia", "    float g = dot(c.rgb, vec3(0.299, 0.587, 0.114));\n"
              "    gl_FragColor = vec4(vec3(g) * vec3(1.2, 1.0, 0.8), c.a);\n}\n"),
]


def dotnet_string(text):
    """A string as .NET's BinaryWriter writes it: 7-bit encoded length, then UTF-8 bytes."""
    data = text.encode("utf-8")
    return seven_bit(len(data)) + data


def seven_bit(value):
    out = b""
    while value >= 0x80:
        out += bytes([(value & 0x7F) | 0x80])
        value >>= 7
    return out + bytes([value])


def mgfx():
    body = struct.pack("<i", 0)  # constant buffers
    body += struct.pack("<i", len(TECHNIQUES))  # shaders: one pixel shader per technique
    for _, tail in TECHNIQUES:
        code = (HEADER + tail).encode("ascii")
        body += struct.pack("<?i", False, len(code)) + code
        body += bytes([0, 0, 0])  # samplers, constant buffers, vertex attributes
    # parameters: float VignetteIntensity (class Scalar, type Single), 1x1, default 1.0
    body += struct.pack("<i", 1) + bytes([0, 3]) + dotnet_string("VignetteIntensity") + dotnet_string("")
    body += struct.pack("<i", 0) + bytes([1, 1]) + struct.pack("<ii", 0, 0) + struct.pack("<f", 1.0)
    body += struct.pack("<i", len(TECHNIQUES))
    for index, (name, _) in enumerate(TECHNIQUES):
        body += dotnet_string(name) + struct.pack("<i", 0)  # annotations
        body += struct.pack("<i", 1) + dotnet_string("P0") + struct.pack("<i", 0)
        body += struct.pack("<ii", -1, index)  # no vertex shader: SpriteBatch's stays in use
        body += bytes([0, 0, 0])  # no blend, depth-stencil or rasterizer state
    signature = b"MGFX"
    header = signature + bytes([10, 0]) + struct.pack("<i", 0x52474C31)  # version 10, OpenGL, effect key
    return header + body + signature


def xnb(payload):
    reader = dotnet_string("Microsoft.Xna.Framework.Content.EffectReader") + struct.pack("<i", 0)
    content = seven_bit(1) + reader + seven_bit(0) + seven_bit(1) + struct.pack("<i", len(payload)) + payload
    size = 10 + len(content)
    return b"XNBd" + bytes([5, 0]) + struct.pack("<i", size) + content


if __name__ == "__main__":
    with open(sys.argv[1], "wb") as output:
        output.write(xnb(mgfx()))
