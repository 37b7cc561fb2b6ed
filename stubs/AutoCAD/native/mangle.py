# Renames the "$" in the exported symbols of a linked ELF64 library (SysV hash only) to "@" and rebuilds
# its symbol hash table, so the library exports MSVC-mangled names such as ?f@@YAXXZ.
import struct, sys

path = sys.argv[1]
data = bytearray(open(path, 'rb').read())
shoff, = struct.unpack_from('<Q', data, 0x28)
shentsize, shnum, shstrndx = struct.unpack_from('<HHH', data, 0x3A)
secs = [struct.unpack_from('<IIQQQQIIQQ', data, shoff + i * shentsize) for i in range(shnum)]
names = secs[shstrndx][4]
sec = {data[names + s[0]:data.index(0, names + s[0])].decode(): s for s in secs}
dynstr, dynsym, hsh = sec['.dynstr'][4], sec['.dynsym'], sec['.hash'][4]

def name(sym_index):
    off = dynstr + struct.unpack_from('<I', data, dynsym[4] + sym_index * 24)[0]
    return off, bytes(data[off:data.index(0, off)])

count = dynsym[5] // 24
for i in range(count):
    off, n = name(i)
    if n.startswith(b'?aced'):
        data[off:off + len(n)] = n.replace(b'$', b'@')

def elf_hash(n):
    h = 0
    for c in n:
        h = ((h << 4) + c) & 0xffffffff
        g = h & 0xf0000000
        if g:
            h ^= g >> 24
        h &= ~g & 0xffffffff
    return h

nbucket, nchain = struct.unpack_from('<II', data, hsh)
buckets, chains = [0] * nbucket, [0] * nchain
for i in range(1, count):
    b = elf_hash(name(i)[1]) % nbucket
    chains[i], buckets[b] = buckets[b], i
struct.pack_into('<%dI' % (nbucket + nchain), data, hsh + 8, *(buckets + chains))
open(path, 'wb').write(data)
