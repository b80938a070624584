// Bends the resolved screen (sampler s1) behind a sprite drawn by RefractionEffect: the sprite's red
// and green channels offset where the screen is sampled, scaled by RefractionStrength, and its
// alpha masks the result. ViewportOffset and TextureSize place the sprite on the screen in pixels.
float2 ViewportSize;
float2 ViewportOffset;
float2 TextureSize;
float RefractionStrength;

sampler RefractionSampler : register(s0);
sampler ScreenSampler : register(s1);

float4 RefractionPS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 map = tex2D(RefractionSampler, texCoord);
    float2 screen = (ViewportOffset + texCoord * TextureSize) / ViewportSize;
    float2 offset = (map.rg - 0.5) * RefractionStrength / ViewportSize;
    return tex2D(ScreenSampler, screen + offset) * map.a * color;
}

technique Refraction
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 RefractionPS();
    }
}
