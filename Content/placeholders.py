#!/usr/bin/env python3
"""Writes the game's placeholder content, as the build's first step.

  placeholders.py SOURCES XNB

SOURCES gets the flat-colour images (.bmp) and cube maps (.dds) that Content.mgcb builds. XNB
gets the effects, models and silent sounds written directly as .xnb files, because mgcb cannot
build those here (its effect compiler needs Windows, its model importer a newer glibc, and its
sound importer looks for ffmpeg under names Debian does not give it). Every shader draws flat-lit geometry; the particle shader animates its particles from
their birth time, start position and velocity; the sky shader samples its cube map.
"""
import math
import os
import struct
import sys
import zlib

# ---------------------------------------------------------------- images, cube maps, sounds

GREY = (96, 96, 96, 255)
CLEAR = (0, 0, 0, 0)

# name: (width, height, (r, g, b, a)); full-screen art is small and stretched by the code.
TEXTURES = {
    'Background': (64, 36, (8, 12, 32, 255)),
    'ControllerLayout': (64, 36, (24, 24, 48, 255)),
    'Credits': (64, 36, (24, 24, 48, 255)),
    'HowToPlay': (64, 36, (24, 24, 48, 255)),
    'HowToPlay1': (64, 36, (24, 24, 48, 255)),
    'HowToPlay2': (64, 36, (24, 24, 48, 255)),
    'survivalmode': (64, 36, (24, 24, 48, 255)),
    'Underlay': (64, 36, CLEAR),
    'MissileTarget': (64, 64, (255, 64, 64, 160)),
    'InnerCrosshair': (32, 32, (0, 255, 0, 96)),
    'OuterCrosshair': (64, 64, (0, 255, 0, 48)),
    'OutOfBounds': (64, 36, (128, 0, 0, 96)),
    'MissileCounter': (32, 32, (255, 160, 0, 255)),
    'HealthBar': (256, 32, (200, 40, 40, 255)),
    'ShieldBar': (256, 32, (40, 120, 220, 255)),
    'BlasterBar': (256, 32, (220, 200, 40, 255)),
    'BoostBar': (256, 32, (40, 200, 80, 255)),
    'Drone_glow': (16, 16, (255, 0, 0, 255)),
    'Enemy_Cruiser_Glow': (16, 16, (255, 0, 0, 255)),
    # A 4x4 grid of frames that ShieldModel reads back with GetData.
    'ShieldSpriteSheet': (256, 256, (60, 140, 255, 40)),
}
MESSAGES = ['0-%d' % i for i in range(1, 8)] + ['1-%d' % i for i in range(1, 9)] + \
    ['2-%d' % i for i in range(1, 9)] + ['3-1-1', '3-1-2'] + ['3-%d' % i for i in range(2, 10)] + \
    ['4-%d' % i for i in range(1, 9)] + ['5-%d' % i for i in range(1, 11)] + \
    ['6-1', '6-2', '6-5', '6-6', '6-7', '6-8', '6-9', '6-11', '6-12'] + \
    ['7-%d' % i for i in range(1, 8)] + ['8-%d' % i for i in range(1, 6)]
NEBULAE = {'Nebula1': (20, 10, 40), 'Nebula2': (10, 20, 40), 'Nebula3': (30, 10, 20),
           'Nebula4': (10, 30, 30), 'Nebula5': (30, 20, 10), 'Nebula6': (20, 20, 20),
           'Nebula8': (10, 10, 30)}
SOUNDS = ['distant_boom', 'empty_space_background', 'explosion', 'ftl_jump', 'laser', 'memories',
          'menu_select', 'menu_move', 'pause', 'rocket', 'shields', 'tension_background']
# The screen manager's own sprite sheets, cut at the cells ScreenManager lists.
RESOURCES = {'xboxbuttons': (400, 500, (200, 200, 200, 255)),
             'pc_keys': (500, 300, (200, 200, 200, 255))}


def bmp(width, height, rgba):
    """A 32-bit BMP (BITMAPV4 header with an alpha mask) of one colour."""
    r, g, b, a = rgba
    pixels = bytes((b, g, r, a)) * (width * height)
    header = struct.pack('<IiiHHIIiiII', 108, width, height, 1, 32, 3, len(pixels), 2835, 2835, 0, 0)
    header += struct.pack('<IIII', 0x00FF0000, 0x0000FF00, 0x000000FF, 0xFF000000)
    header += b'BGRs' + bytes(36) + bytes(12)
    offset = 14 + len(header)
    return b'BM' + struct.pack('<IHHI', offset + len(pixels), 0, 0, offset) + header + pixels


def dds_cube(size, rgb):
    """An uncompressed A8R8G8B8 cube map of six faces of one colour."""
    r, g, b = rgb
    face = bytes((b, g, r, 255)) * (size * size)
    header = struct.pack('<4sIIIIIII', b'DDS ', 124, 0x100F, size, size, size * 4, 0, 1)
    header += bytes(44)
    header += struct.pack('<II4sIIIII', 32, 0x41, b'\0\0\0\0', 32, 0x00FF0000, 0x0000FF00, 0x000000FF, 0xFF000000)
    header += struct.pack('<IIIII', 0x1008, 0xFE00, 0, 0, 0)
    return header + face * 6




# ---------------------------------------------------------------- XNB writing

def v7(n):
    out = b''
    while n >= 0x80:
        out += bytes(((n & 0x7F) | 0x80,))
        n >>= 7
    return out + bytes((n,))


def s(text):
    raw = text.encode('utf-8')
    return v7(len(raw)) + raw


def xnb(readers, primary, shared=()):
    """readers: type names; primary and shared: bytes that start with their 7-bit reader index."""
    body = v7(len(readers)) + b''.join(s(r) + struct.pack('<i', 0) for r in readers)
    body += v7(len(shared)) + primary + b''.join(shared)
    return b'XNBd' + bytes((5, 0)) + struct.pack('<i', 10 + len(body)) + body


# ---------------------------------------------------------------- sounds

def sound(seconds=0.1, rate=22050):
    """A silent 16-bit mono PCM SoundEffect (mgcb would need ffmpeg under another name)."""
    data = bytes(int(seconds * rate) * 2)
    fmt = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0)
    content = struct.pack('<i', len(fmt)) + fmt + struct.pack('<i', len(data)) + data
    content += struct.pack('<iii', 0, len(data) // 2, int(seconds * 1000))
    return xnb(['Microsoft.Xna.Framework.Content.SoundEffectReader'], v7(1) + content)


# ---------------------------------------------------------------- effects

FIXUP = '''
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
'''

LIT_PS = '''
varying vec4 vColour;
void main() { gl_FragColor = vColour; }
'''


def lit_vs(instanced, colour):
    """Flat-lit geometry: World, then the instance matrix when instanced, View, Projection.
    Uniform matrices read as XNA's (row vector on the left); the instance stream's four rows
    make the transpose, so it multiplies from the other side."""
    inst = '''
attribute vec4 vs_w0; attribute vec4 vs_w1; attribute vec4 vs_w2; attribute vec4 vs_w3;''' if instanced else ''
    place = '    worldPosition = mat4(vs_w0, vs_w1, vs_w2, vs_w3) * worldPosition;\n' \
            '    worldNormal = mat4(vs_w0, vs_w1, vs_w2, vs_w3) * worldNormal;\n' if instanced else ''
    return '''
uniform vec4 vs_uniforms[13];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec3 vs_v1;%s
varying vec4 vColour;
void main()
{
    mat4 world = mat4(vs_uniforms[0], vs_uniforms[1], vs_uniforms[2], vs_uniforms[3]);
    mat4 view = mat4(vs_uniforms[4], vs_uniforms[5], vs_uniforms[6], vs_uniforms[7]);
    mat4 projection = mat4(vs_uniforms[8], vs_uniforms[9], vs_uniforms[10], vs_uniforms[11]);
    vec4 worldPosition = vec4(vs_v0.xyz, 1.0) * world;
    vec4 worldNormal = vec4(vs_v1, 0.0) * world;
%s    gl_Position = worldPosition * view * projection;
    vec3 normal = normalize(worldNormal.xyz);
    float light = 0.35 + 0.65 * max(dot(normal, normalize(vec3(0.5, 1.0, 0.7))), 0.0);
    vec3 colour = %s;
    vColour = vec4(colour * light, 1.0);
%s}
''' % (inst, place, colour, FIXUP)


PARTICLE_VS = '''
uniform vec4 vs_uniforms[18];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec3 vs_v2;
attribute vec4 vs_v3;
attribute vec4 vs_v4;
varying vec4 vColour;
varying vec2 vCorner;
void main()
{
    mat4 view = mat4(vs_uniforms[0], vs_uniforms[1], vs_uniforms[2], vs_uniforms[3]);
    mat4 projection = mat4(vs_uniforms[4], vs_uniforms[5], vs_uniforms[6], vs_uniforms[7]);
    float currentTime = vs_uniforms[8].x;
    float duration = vs_uniforms[9].x;
    float durationRandomness = vs_uniforms[10].x;
    vec3 gravity = vs_uniforms[11].xyz;
    float endVelocity = vs_uniforms[12].x;
    vec4 random = vs_v3;
    float age = currentTime - vs_v4.x;
    age *= 1.0 + random.x * durationRandomness;
    float t = clamp(age / duration, 0.0, 1.0);
    float speed = length(vs_v2);
    vec3 direction = speed > 0.0 ? vs_v2 / speed : vec3(0.0);
    float travelled = speed * t + speed * (endVelocity - 1.0) * t * t / 2.0;
    vec3 position = vs_v1.xyz + direction * travelled * duration + gravity * age * t;
    float size = mix(mix(vs_uniforms[15].x, vs_uniforms[15].y, random.y),
                     mix(vs_uniforms[16].x, vs_uniforms[16].y, random.w), t);
    vec4 viewPosition = vec4(position, 1.0) * view;
    viewPosition.xy += vs_v0.xy * size;
    gl_Position = viewPosition * projection;
    vColour = mix(vs_uniforms[13], vs_uniforms[14], random.z);
    vColour.a *= t * (1.0 - t) * (1.0 - t) * 6.7;
    vCorner = vs_v0.xy;
%s}
''' % FIXUP

PARTICLE_PS = '''
varying vec4 vColour;
varying vec2 vCorner;
void main() { gl_FragColor = vColour * clamp(1.0 - length(vCorner), 0.0, 1.0); }
'''

SKY_VS = '''
uniform vec4 vs_uniforms[12];
uniform vec4 posFixup;
attribute vec4 vs_v0;
varying vec3 vDirection;
void main()
{
    mat4 world = mat4(vs_uniforms[0], vs_uniforms[1], vs_uniforms[2], vs_uniforms[3]);
    mat4 view = mat4(vs_uniforms[4], vs_uniforms[5], vs_uniforms[6], vs_uniforms[7]);
    mat4 projection = mat4(vs_uniforms[8], vs_uniforms[9], vs_uniforms[10], vs_uniforms[11]);
    gl_Position = vec4(vs_v0.xyz, 1.0) * world * view * projection;
    gl_Position.z = gl_Position.w * 0.5;
    vDirection = vs_v0.xyz;
%s}
''' % FIXUP

SKY_PS = '''
uniform samplerCube SkyboxSampler;
varying vec3 vDirection;
void main() { gl_FragColor = textureCube(SkyboxSampler, vDirection); }
'''

# Parameter kinds: (class, type, rows, columns).
MATRIX, FLOAT, FLOAT2, FLOAT3, FLOAT4 = (2, 3, 4, 4), (0, 3, 1, 1), (1, 3, 1, 2), (1, 3, 1, 3), (1, 3, 1, 4)
BOOL, TEXTURE, TEXTURE_CUBE = (0, 1, 1, 1), (3, 7, 0, 0), (3, 9, 0, 0)
POSITION, COLOR, TEXCOORD, NORMAL, BLENDWEIGHT = 0, 1, 2, 3, 7


def mgfx(params, vs_slots, vs, ps, attributes, sampler=None):
    """params: [(name, kind)]; vs_slots: [(param name, vec4 slot)] in vs_uniforms;
    attributes: [(glsl name, usage, index)]; sampler: (glsl name, param name, cube)."""
    index = {name: i for i, (name, _) in enumerate(params)}
    size = 16 * max(slot + (4 if dict(params)[name] == MATRIX else 1) for name, slot in vs_slots)
    body = struct.pack('<i', 1) + s('vs_uniforms') + struct.pack('<hi', size, len(vs_slots))
    body += b''.join(struct.pack('<iH', index[name], slot * 16) for name, slot in vs_slots)
    body += struct.pack('<i', 2)
    body += struct.pack('<?i', True, len(vs)) + vs.encode() + bytes((0, 1, 0, len(attributes)))
    body += b''.join(s(name) + bytes((usage, usage_index)) + struct.pack('<h', 0)
                     for name, usage, usage_index in attributes)
    body += struct.pack('<?i', False, len(ps)) + ps.encode()
    if sampler:
        glsl_name, param, cube = sampler
        body += bytes((1, 1 if cube else 0, 0, 0, 0)) + s(glsl_name) + bytes((index[param],))
    else:
        body += bytes((0,))
    body += bytes((0, 0))
    body += struct.pack('<i', len(params))
    for name, (cls, typ, rows, cols) in params:
        body += bytes((cls, typ)) + s(name) + s('') + struct.pack('<i', 0) + bytes((rows, cols))
        body += struct.pack('<ii', 0, 0) + bytes(4 * rows * cols if typ in (1, 2, 3) else 0)
    body += struct.pack('<i', 1) + s('Technique1') + struct.pack('<ii', 0, 1)
    body += s('Pass1') + struct.pack('<iii', 0, 0, 1) + bytes((0, 0, 0))
    key = zlib.crc32(body) & 0x7FFFFFFF
    code = b'MGFX' + bytes((10, 0)) + struct.pack('<i', key) + body + b'MGFX'
    return xnb(['Microsoft.Xna.Framework.Content.EffectReader'], v7(1) + struct.pack('<i', len(code)) + code)


def lit_effect(instanced, colour, extra=()):
    params = [('World', MATRIX), ('View', MATRIX), ('Projection', MATRIX), ('DiffuseColor', FLOAT3)] + list(extra)
    attributes = [('vs_v0', POSITION, 0), ('vs_v1', NORMAL, 0)]
    if instanced:
        attributes += [('vs_w%d' % i, BLENDWEIGHT, i) for i in range(4)]
    slots = [('World', 0), ('View', 4), ('Projection', 8), ('DiffuseColor', 12)]
    return mgfx(params, slots, lit_vs(instanced, colour), LIT_PS, attributes)


INSTANCE_COLOUR = 'vec3(0.55, 0.55, 0.6)'
EFFECTS = {
    # CustomModel sets the mesh colour through DiffuseColor.
    'AmbiantLighting': lit_effect(False, 'vs_uniforms[12].xyz',
                                  [('BasicTexture', TEXTURE), ('TextureEnabled', BOOL), ('SpecularPower', FLOAT)]),
    'InstancedModel': lit_effect(True, INSTANCE_COLOUR, [('Texture', TEXTURE)]),
    'InstanceAmbiantLighting': lit_effect(True, INSTANCE_COLOUR, [('Texture', TEXTURE)]),
    'BoltInstanceAmbiantLighting': lit_effect(True, 'vec3(0.3, 1.0, 0.3)', [('Texture', TEXTURE)]),
    'OverlayInstancedModel': lit_effect(True, 'vec3(0.8, 0.2, 0.2)', [('Texture', TEXTURE), ('OverlayTexture', TEXTURE)]),
    'ParticleEffect': mgfx(
        [('View', MATRIX), ('Projection', MATRIX), ('CurrentTime', FLOAT), ('Duration', FLOAT),
         ('DurationRandomness', FLOAT), ('Gravity', FLOAT3), ('EndVelocity', FLOAT), ('MinColor', FLOAT4),
         ('MaxColor', FLOAT4), ('StartSize', FLOAT2), ('EndSize', FLOAT2)],
        [('View', 0), ('Projection', 4), ('CurrentTime', 8), ('Duration', 9), ('DurationRandomness', 10),
         ('Gravity', 11), ('EndVelocity', 12), ('MinColor', 13), ('MaxColor', 14), ('StartSize', 15), ('EndSize', 16)],
        PARTICLE_VS, PARTICLE_PS,
        [('vs_v0', TEXCOORD, 0), ('vs_v1', POSITION, 0), ('vs_v2', NORMAL, 0), ('vs_v3', COLOR, 0), ('vs_v4', TEXCOORD, 1)]),
    'SkySphere': mgfx([('World', MATRIX), ('View', MATRIX), ('Projection', MATRIX), ('SkyboxTexture', TEXTURE_CUBE)],
                      [('World', 0), ('View', 4), ('Projection', 8)], SKY_VS, SKY_PS,
                      [('vs_v0', POSITION, 0)], ('SkyboxSampler', 'SkyboxTexture', True)),
}

# ---------------------------------------------------------------- models


def box(lo, hi):
    """Faces wound clockwise seen from outside, with face normals."""
    vertices, indices = [], []
    for axis in range(3):
        for sign in (-1, 1):
            normal = [0.0, 0.0, 0.0]
            normal[axis] = float(sign)
            u, v = (axis + 1) % 3, (axis + 2) % 3
            corners = []
            for cu, cv in ((0, 0), (1, 0), (1, 1), (0, 1)):
                p = [0.0, 0.0, 0.0]
                p[axis] = hi[axis] if sign > 0 else lo[axis]
                p[u] = hi[u] if cu else lo[u]
                p[v] = hi[v] if cv else lo[v]
                corners.append(p)
            base = len(vertices)
            vertices += [(c, normal, uv) for c, uv in zip(corners, ((0, 0), (1, 0), (1, 1), (0, 1)))]
            quad = [0, 1, 2, 0, 2, 3] if sign < 0 else [0, 2, 1, 0, 3, 2]
            indices += [base + q for q in quad]
    return vertices, indices


def sphere(radius, rings=6, segments=10):
    vertices, indices = [], []
    for i in range(rings + 1):
        lat = math.pi * i / rings - math.pi / 2
        for j in range(segments + 1):
            lon = 2 * math.pi * j / segments
            n = (math.cos(lat) * math.cos(lon), math.sin(lat), math.cos(lat) * math.sin(lon))
            vertices.append(([radius * c for c in n], list(n), (j / segments, i / rings)))
    for i in range(rings):
        for j in range(segments):
            a, b = i * (segments + 1) + j, (i + 1) * (segments + 1) + j
            indices += [a, a + 1, b, a + 1, b + 1, b]
    return vertices, indices


def model(mesh, colour, texture=''):
    """texture: an asset path relative to Models/, which turns the effect's texture on."""
    vertices, indices = mesh
    points = [p for p, _, _ in vertices]
    centre = [sum(p[k] for p in points) / len(points) for k in range(3)]
    radius = max(math.dist(p, centre) for p in points)
    readers = ['Microsoft.Xna.Framework.Content.ModelReader', 'Microsoft.Xna.Framework.Content.VertexBufferReader',
               'Microsoft.Xna.Framework.Content.IndexBufferReader', 'Microsoft.Xna.Framework.Content.BasicEffectReader',
               'Microsoft.Xna.Framework.Content.VertexDeclarationReader',
               'Microsoft.Xna.Framework.Content.StringReader']
    identity = struct.pack('<16f', 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
    data = v7(1)
    data += struct.pack('<I', 1) + v7(6) + s('Root') + identity
    data += bytes((0,)) + struct.pack('<I', 0)
    data += struct.pack('<i', 1) + v7(6) + s('Mesh') + bytes((1,)) + struct.pack('<4f', *centre, radius) + v7(0)
    data += struct.pack('<I', 1) + struct.pack('<IIII', 0, len(vertices), 0, len(indices) // 3) + v7(0)
    data += v7(1) + v7(2) + v7(3)
    data += bytes((1,)) + v7(0)
    vertex_buffer = v7(2) + struct.pack('<ii', 32, 3) + struct.pack('<iiii', 0, 2, 0, 0) + struct.pack('<iiii', 12, 2, 3, 0)
    vertex_buffer += struct.pack('<iiii', 24, 1, 2, 0)
    vertex_buffer += struct.pack('<I', len(vertices)) + b''.join(struct.pack('<8f', *p, *n, *uv) for p, n, uv in vertices)
    index_buffer = v7(3) + struct.pack('<?i', True, 2 * len(indices)) + struct.pack('<%dH' % len(indices), *indices)
    effect = v7(4) + s(texture) + struct.pack('<3f3f3fff?', *colour, 0, 0, 0, 0.2, 0.2, 0.2, 16, 1, False)
    return xnb(readers, data, [vertex_buffer, index_buffer, effect])


GREY3 = (0.55, 0.55, 0.6)
# Each mesh is the size of the collider the game gives that object, in the entity's own space.
MODELS = {
    'Asteroid': model(sphere(2.5), (0.45, 0.4, 0.35)),
    'broken_cockpit': model(sphere(10), GREY3),
    'broken_engine': model(sphere(10), GREY3),
    'broken_fuselage': model(sphere(10), GREY3),
    'broken_wing': model(sphere(10), GREY3),
    'EnemyBolt': model(sphere(5), (1.0, 0.2, 0.2)),
    'PlayerBolt': model(sphere(30), (0.3, 1.0, 0.3)),
    'Mine': model(sphere(10), (0.8, 0.6, 0.1)),
    'Enemy_Drone': model(sphere(10), (0.8, 0.2, 0.2)),
    'Torpedo': model(sphere(5), (0.9, 0.9, 0.9)),
    'Human_Fighter': model(box((-12, -4, -13), (12, 3, 14)), (0.6, 0.65, 0.75)),
    'waypoint': model(box((-30, -30, -30), (30, 30, 30)), (0.2, 0.9, 0.9)),
    # ShieldModel draws this with its sprite sheet, which is mostly clear.
    'Shield': model(sphere(10), (0.3, 0.6, 1.0), '../Textures/ShieldSpriteSheet'),
    'capital_finished': model(box((-5.5, -5, -15.5), (5.5, 6.5, 14.5)), (0.5, 0.5, 0.55)),
    'broken_capital': model(box((-5.5, -8, -15.5), (5.5, 6.5, 17)), (0.4, 0.4, 0.45)),
    'Enemy_Cruiser': model(box((-6, -5, -13), (6, 6, 12)), (0.6, 0.2, 0.2)),
}


def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    if os.path.exists(path):
        with open(path, 'rb') as f:
            if f.read() == data:
                return
    with open(path, 'wb') as f:
        f.write(data)


def main(sources, output):
    for name, (w, h, colour) in TEXTURES.items():
        write(os.path.join(sources, 'Textures', name + '.bmp'), bmp(w, h, colour))
    for name in MESSAGES:
        write(os.path.join(sources, 'Messages', name + '.bmp'), bmp(256, 32, (20, 40, 60, 200)))
    for name, colour in NEBULAE.items():
        write(os.path.join(sources, 'Textures', name + '.dds'), dds_cube(16, colour))
    for name in SOUNDS:
        write(os.path.join(output, 'Audio', name + '.xnb'), sound())
    for name, (w, h, colour) in RESOURCES.items():
        write(os.path.join(sources, 'Resources', name + '.bmp'), bmp(w, h, colour))
    for name, data in EFFECTS.items():
        write(os.path.join(output, 'Effects', name + '.xnb'), data)
    for name, data in MODELS.items():
        write(os.path.join(output, 'Models', name + '.xnb'), data)


if __name__ == '__main__':
    main(sys.argv[1], sys.argv[2])
